/*
 * Defines a colour display control that gets its own defaults: the base receives 1000 and 10000,
 * while DefaultMinValue and DefaultMaxValue are set separately to 0 and 255. A new instance starts
 * with the circle shape and the type "hsv". CopySettings carries these values over only between
 * two instances of this class.
 */
using System.Collections.Generic;
using System;
namespace BelviVel
{
	[Serializable]
	public class EldalorDocColourDisplay : EldalorDocControlWithMinMaxValue, IEldalorDocControlWithDefaultMinMaxValue
	{
		public const string s_ShapeCircle = "circle";
		public const string s_ShapeRectangle = "rectangle";
		/// <summary>
		/// Holds the two shape name constants. It is filled once by the static constructor before
		/// any instance exists.
		/// </summary>
		public static readonly HashSet<string> s_Shapes;
		private string m_Shape;
		public double DefaultMinValue
		{
			get;
			set;
		}
		public double DefaultMaxValue
		{
			get;
			set;
		}
		public string Shape
		{
			get
			{
				return m_Shape;
			}
			set
			{
				m_Shape = value;
			}
		}
		static EldalorDocColourDisplay()
		{
			EldalorDocColourDisplay.s_Shapes = new HashSet<string>();
			EldalorDocColourDisplay.s_Shapes.Add(EldalorDocColourDisplay.s_ShapeCircle);
			EldalorDocColourDisplay.s_Shapes.Add(EldalorDocColourDisplay.s_ShapeRectangle);
		}
		public EldalorDocColourDisplay() : this(string.Empty, null)
		{
		}
		/// <summary>
		/// The 1000 and 10000 passed to the base are kept apart from the 0 to 255 defaults set
		/// below.
		/// </summary>
		public EldalorDocColourDisplay(string name, EldalorDocBase parent) : base(name, 1000.0, 10000.0, parent, false)
		{
			DefaultMinValue = 0.0;
			DefaultMaxValue = 255.0;
			Shape = EldalorDocColourDisplay.s_ShapeCircle;
			Type = "hsv";
		}
		/// <summary>
		/// If the source is not a colour display, the method does nothing, and the base settings
		/// are not copied either.
		/// </summary>
		public override void CopySettings(EldalorDocControl sourceControl)
		{
			EldalorDocColourDisplay src = (sourceControl as EldalorDocColourDisplay);
			if (src != null)
			{
				// The base settings are copied first. The fields below are then set from the same
				// source.
				base.CopySettings(sourceControl);
				DefaultMinValue = src.DefaultMinValue;
				DefaultMaxValue = src.DefaultMaxValue;
				Shape = src.Shape;
				Type = src.Type;
			}
		}
		public override R Accept<R>(EldalorDocVisitor<R> visitor)
		{
			return visitor.Visit(this);
		}
	}
}
