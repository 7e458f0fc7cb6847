namespace RaldeVex
{
	/// <summary>
	/// Update the GUI
	/// </summary>
	public delegate void DelegateUpdateGui();
}
