namespace SyneRio
{
	/// <summary>
	/// Handler that takes one string of text to display.
	/// </summary>
	public delegate void DelegateDisplayText(string text);
}
