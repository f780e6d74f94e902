namespace GameKit
{
	/// <summary>
	/// Base of the controller interfaces, such as InputController.
	/// </summary>
	public interface IController
	{
	}
}
