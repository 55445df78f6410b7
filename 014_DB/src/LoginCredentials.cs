/// <summary>
/// Serves as a configuration for the gateway.
/// </summary>
public sealed class LoginCredentials
{
	/// <summary>
	/// username for login
	/// </summary>
	public string Name { get; set; }

	/// <summary>
	/// password for login
	/// </summary>
	public string Password { get; set; }


	/// <summary>
	/// Only the two-argument constructor sets this to false explicitly; the parameterless one
	/// leaves the default, which is also false.
	/// </summary>
	public bool EmptyQueuesOnLogin { get; set; }


	/// <summary>
	/// Initiates this Local Configuration and sets the values to these the user provided in the connection formular.
	/// </summary>
	public LoginCredentials(string name, string password)
	{
		Name = name;
		Password = password;
		EmptyQueuesOnLogin = false;
	}

	/// <summary>
	/// The parameterless constructor leaves Name and Password null.
	/// </summary>
	public LoginCredentials()
	{

	}
}
