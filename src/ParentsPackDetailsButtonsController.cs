/*
 * Shows exactly one of five action buttons on the pack details panel. Setting VisibleButton stores
 * the choice and hides every other button; a value with no mapped button hides them all. Every
 * button field must be assigned, because each one is toggled on every set.
 */
using UnityEngine;

public class ParentsPackDetailsButtonsController : MonoBehaviour
{
	public enum Buttons
	{
		Install,
		Installed,
		Buy,
        Update,
        Delete
	}
	
	public GameObject InstallButton;
	public GameObject InstalledButton;
	public GameObject BuyButton;
    public GameObject UpdateButton;
    public GameObject DeleteButton;

	Buttons _VisibleButton;
	public Buttons VisibleButton
	{
		get {
			return _VisibleButton;
		}
		set {
			_VisibleButton = value;
			
			GameObject[] buttons = { InstallButton, InstalledButton, BuyButton, UpdateButton, DeleteButton };
			GameObject visibleButton = GetGameObjectForButton(VisibleButton);
			
			foreach (GameObject button in buttons)
			{
				button.SetIsVisible(button == visibleButton);
			}
		}
	}
	
	private GameObject GetGameObjectForButton(Buttons button)
	{		
		switch (button)
		{
		    case Buttons.Install: return InstallButton;
		    case Buttons.Installed: return InstalledButton;
		    case Buttons.Buy: return BuyButton;
            case Buttons.Update: return UpdateButton;
            case Buttons.Delete: return DeleteButton;
            default: return null;
		}
	}
}
