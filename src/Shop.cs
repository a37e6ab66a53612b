/*
 * Drives a slide-in shop panel that has a dimmer behind it and one tab toggle per Tab value.
 * Callers use OpenTab, ToggleOpen or Close. Open runs the one-time setup in Start if needed,
 * activates the object and plays both tweens forward. Close plays them backward and deactivates
 * the object when the position tween finishes. isOpen and the shared closeEvent delegate keep the
 * two paths apart, and onShopActivated reports each open and close.
 */
using UnityEngine;
using SIS;

public class Shop : Singleton<Shop>
{
    public Transform tabButtonsTransform;
    public UITweener dimmerTween;

    private UITweener positionTween;

    public enum Tab
    {
        Gems,
        Potions,
        Character,
        Colors,
    }
    
    public event System.Action<bool> onShopActivated;

    public bool IsOpen { get { return isOpen; } }

    public Vector3 startOffset = new Vector2(0f, -720f);
    public float startMoveDuration = 0.1f;
   
    private bool isStarted = false;
    private bool isOpen = false;
    /// <summary>
    /// Created on the first Close and then reused, so Open and OnCloseTweenDone can find it and
    /// remove it from the tween.
    /// </summary>
    private EventDelegate closeEvent;
    private void Start()
    {
        // Open may call Start before Unity does, so this guard makes the setup run only once.
        if (!isStarted)
        {
            MyNGUITools.StartSingleton(transform, SingletonPersistent<Constants>.Instance.UILayerIndex);

            positionTween = gameObject.GetComponent<UITweener>();

            if (DrawLevelManager.HasInstance)
            {
                Singleton<DrawLevelManager>.Instance.ShopStarted();
            }



            isStarted = true;
        }
    }

    private void Open ()
    {
        if (isOpen) {
			return;
		}
		
		if (!isStarted) {
			Start();
        }

        gameObject.SetActive(true);

        // Without this, reopening during a close animation would let the pending finish callback
        // deactivate the newly opened shop.
        if (closeEvent != null)
        {
            positionTween.RemoveOnFinished(closeEvent);
        }
        
        isOpen = true;

        if (positionTween != null)
        {
            positionTween.PlayForward();
        }

        dimmerTween.PlayForward();

        if (onShopActivated != null)
        {
            onShopActivated(true);
        }
    }

    private UIToggle GetToggle (Tab tab)
    {
        // Button children must be named after the enum value plus "Button", so Tab.Potions looks
        // for "PotionsButton". A missing button or toggle is logged and gives null.
        string buttonName = tab.ToString() + "Button";

        Transform buttonTransform = FindTransform(tabButtonsTransform, buttonName);

        if (buttonTransform != null)
        {
            UIToggle toggle = buttonTransform.GetComponent<UIToggle>();

            if (toggle == null)
            {
                Debug.LogError("Could not find UIToggle on button " + buttonName);
            }

            return toggle;
        }
        else
        {
            Debug.LogError("Could not find tab button " + buttonName + " in Shop");
        }

        return null;
    }

    public void OpenTab (Tab tab)
    {
        Open();

        UIToggle toggle = GetToggle(tab);

        if (toggle != null)
        {
            toggle.value = true;
        }
    }

    public void ToggleOpen (bool switchTabsIfOpen, Tab tabToOpen)
    {
        // With switchTabsIfOpen, pressing the tab already selected closes the shop and any other
        // tab switches to it. Without it, any call on an open shop closes it.
        if (IsOpen)
        {
            if (switchTabsIfOpen)
            {
                UIToggle toggle = GetToggle(tabToOpen);
                if (toggle != null && toggle.value)
                {
                    Close();
                }
                else
                {
                    OpenTab(tabToOpen);
                }
            }
            else
            {
                Close();
            }
        }
        else
        {
            OpenTab(tabToOpen);
        }
    }

    public void OpenGemTab ()
    {
        OpenTab(Tab.Gems);
    }

    public void OpenCoinTab()
    {
        OpenTab(Tab.Gems);
    }

    public void Close ()
    {
        isOpen = false;

        // The object stays active until the reverse tween finishes and calls OnCloseTweenDone.
        // Without a tween it is deactivated at once.
        if (positionTween != null)
        {
            positionTween.PlayReverse();

            if (closeEvent == null)
            {
                closeEvent = new EventDelegate(OnCloseTweenDone);
            }

            positionTween.SetOnFinished(closeEvent);
        }
        else
        {
            OnCloseTweenDone();
        }

        dimmerTween.PlayReverse();

        if (onShopActivated != null)
        {
            onShopActivated(false);
        }
    }

    public void OnCloseTweenDone ()
    {
        isOpen = false;

        // The callback is removed so it does not fire again when the tween next plays forward.
        if (closeEvent != null)
        {
            positionTween.RemoveOnFinished(closeEvent);
        }

        gameObject.SetActive(false);
    }
}
