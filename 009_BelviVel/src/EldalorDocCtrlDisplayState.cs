namespace BelviVel
{
	using System;

	/// <summary>
	/// This class represents a single display state.
	/// </summary>
	[Serializable]
	public class EldalorDocCtrlDisplayState : EldalorDocContainer
	{
		#region Construction/Destruction/Cleanup
	
		/// <summary>
		/// Initializes the single display state.
		/// </summary>	
		public EldalorDocCtrlDisplayState()
			: this("", null)
		{}
		
		/// <summary>
		/// Creates an instance of the CtrlDisplayState element.
		/// </summary>
		/// <param name="name">Name of the new element.</param>
		/// <param name="parent">Parent of the new element.</param>
		public EldalorDocCtrlDisplayState(String name, EldalorDocCtrlDisplayStates parent)
			: base(name, parent)
		{}

        #endregion Construction/Destruction/Cleanup

        #region Container Functions

        /// <summary>
        /// Creates the correct display state element, assigns the name and links it as a child to this element.
        /// The element is also returned for further usage.
        /// </summary>
        /// <param name="name">Name of the new element.</param>
        /// <returns>Newly created element.</returns>
		public override EldalorDocBase CreateChild(string name)
		{
			// The element receives this display state as its parent through the constructor and is
			// then added as a child. Doing both here means callers get an element that is already
			// linked.
			EldalorDocCtrlDisplayElement element = new EldalorDocCtrlDisplayElement(name, this);
			Add(element);
			return element;
		}
		#endregion
	}
}
