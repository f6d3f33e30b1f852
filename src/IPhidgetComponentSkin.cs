namespace MeldaRel.SharedPhidgets
{
	/// <summary>
	/// A control that shows a PhidgetComponent.
	/// </summary>
	public interface IPhidgetComponentSkin
	{
		PhidgetComponent PhidgetComponent { get; set; }
	}
}
