/*
 * Drives one popup view. It fills the title and description labels and can hold a ButtonAction to
 * run when the player confirms. Selecting or dismissing closes the popup through the PopUpManager
 * cached in Awake. The overload with an action sets the action state, then delegates to the plain
 * overload, which ignores textOffset and only fills the labels.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public class PopUp : MonoBehaviour 
{

    /// <summary>
    /// Cached in Awake, so Awake must have run before OnDismiss can close anything.
    /// </summary>
    private PopUpManager popUpManager;

    public float tempWidth;
    public UILabel titleLabel;
    public UILabel descriptionLabel;
    private bool withAction;
    private ButtonAction confirmationAction;

    void Awake()
    {
        popUpManager = PopUpManager.GetInstance();
    }

    public void CreatePopUp(string title, string description, float width)
    {
        titleLabel.text = title;
        descriptionLabel.text = description;
        tempWidth = width;
    }

    public void CreateFrame(float frameWidth, float frameHeight)
    {
    
    }
    
    //Version con accion de boton
	public void CreatePopUpButtons(string title, string description, float width, float textOffset, ButtonAction action)
	{
        // The plain overload never clears this flag, so only OnDismiss resets it after use.
        withAction = true;
        confirmationAction = action;
		
		CreatePopUpButtons(title, description,  width, textOffset);
	}


    public void CreatePopUpButtons(string title, string description, float width, float textOffset)
    {
        //Version para Popup sin accion
        CreatePopUp(title, description, width);
    }

    public void OnSelectSoundClick()
    {
        OnSelect();
    }

    public void OnSelect()
    {
        // The stored action runs before the popup closes.
        if (withAction)
        {
            confirmationAction.Execute();
        }
        OnDismiss();
    }
    
    public void OnDismiss()
    {
        // Clearing the flag stops a later popup created without an action from rerunning this
        // one's stale action.
        if (withAction)
        {
            withAction = false;
        }
        popUpManager.Close();
    }
    
    public void Confirm()
    {
        Debug.Log("Confirm");
    }

}
