using System;

public sealed class Sensor
{
	private Guid _id;
	private EnergyKey _tag;
	private float _value = 0;

	/// <summary>
	/// A new instance starts with an empty archive of its own.
	/// </summary>
	private AutarkyValueArchive _autarkyValues = new AutarkyValueArchive();

	private DateTime _date = DateTime.UtcNow;


	public Sensor()
	{
	}


	/// <summary>
	/// Uniquely identifies this value.
	/// </summary>
	public Guid ID
	{
		get { return _id; }
		set { _id = value; }
	}


	/// <summary>
	/// Uniquely provides information how to refere the value and it's current validity.
	/// </summary>
	public EnergyKey Tag { get => _tag; set => _tag = value; }

	public float Value
	{
		get { return _value; }

		set
		{
			// Assigning an equal value raises no event.
			if (_value != value)
			{
				// Handlers run before the field is updated, so within a handler Value still
				// returns the old value; the new one comes only in the event args.
				OnValueChanged(value);
				_value = value;
			}
		}
	}


	public event EventHandler<ValueChangedEventArgs> ValueChanged;


	public AutarkyValueArchive AutarkyValues
	{
		get => _autarkyValues;
		set => _autarkyValues = value;
	}


	public DateTime Date
	{
		get => _date;
		set => _date = value;
	}


	protected void OnValueChanged(float value)
	{
		ValueChanged?.Invoke(this, new ValueChangedEventArgs(value));
	}
}
