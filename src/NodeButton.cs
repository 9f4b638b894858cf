/*
 * Drives one campaign map node button. Start substitutes fallback sprites for missing ones and
 * registers the button with CampaignManager. Each state setter funnels into SetupButtonForEnable,
 * which shows the node and its related objects and activates only the sprites for the requested
 * state and selection. Afterwards the setter adjusts clickability from the mission's flags, and
 * clicks are forwarded to CampaignManager and the tutorial system.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rules;

public class NodeButton : INodeButton {
    public List<GameObject> relatedGameObjects = new List<GameObject>();
    public Transform disabledSprite;
    public Transform inprogressSprite;
    public Transform completeSprite;
    public Transform selectedCompleteSprite;
    public Transform selectedInProgressSprite;
    public Transform collectSprite;
    public Transform cooldownSprite;
    public UILabel descriptionText;
    public enum BaseSprite { undefined, disabledSprite, inprogressSprite, completeSprite, collectSprite, cooldownSprite }
    public BaseSprite activeSprite;
    public bool isSelected;

    public Node node {
        // Looks the node up by nodeName in the rules manager on every access; nothing is cached.
        get { return RulesManager.Instance().GetByName<Node>(nodeName, true); }
    }
        
    void Start() {
        // With these fallbacks one transform can fill two roles. Example: with no complete sprite,
        // completeSprite is inprogressSprite, so the complete state shows the in-progress art.
        // Both list entries point to the same object and are enabled together.
        if (cooldownSprite == null) {
            cooldownSprite = disabledSprite;
        }

        if (completeSprite == null) {
            completeSprite = inprogressSprite;
        }

        CampaignManager cm = CampaignManager.Instance;

        // Throws instead of running unregistered, so a button cannot start without a
        // CampaignManager.
        if (cm == null) {
            throw new Exception("CampaignManager.Instance == null");
        }

        cm.RegisterNodeButton(this);
    }

    public void OnClick() {
        // Clicks are ignored when no CampaignManager exists. The tutorial event is "clicked_" plus
        // the node name, e.g. node "n1" sends "clicked_n1".
        if (Singleton<CampaignManager>.Exists) {
            Singleton<CampaignManager>.Instance.NodeButtonPressed(this.gameObject);
            Tutorial.TutorialManager.TrySendEvent("clicked_" + nodeName);
        }
    }

    public Transform GetTransform() {
        // The disabled sprite is the anchor for both transform and position, whichever sprite is
        // currently shown.
        return this.disabledSprite;
    }

    public override Vector3 GetPosition() {
        return this.disabledSprite.position;
    }

    /// <summary>
    /// Always activates the object, re-enables the UIButton and shows related objects first.
    /// Sprites and description visibility are switched only when the state or selection differs
    /// from the last call, so repeating the same state skips them. The returned button may be null.
    /// </summary>
    private UIButton SetupButtonForEnable(BaseSprite baseSprite, bool isSelected, bool showDescription) {
        NGUITools.SetActive(this.gameObject, true);
        var button = this.gameObject.GetComponent<UIButton>();
        if (button != null) {
            button.isEnabled = true;
        }
        RelatedObjectsSetEnabled(true);
        
        // This check runs after activation, so an undefined request leaves the object active
        // before throwing.
        if (baseSprite == BaseSprite.undefined) {
            throw new Exception("SetupButtonForEnable, transition to undefined is illegal");
        }

        // activeSprite starts as undefined, the enum's first value, so the first valid call always
        // applies its sprites.
        if (activeSprite != baseSprite || this.isSelected != isSelected) {
            HashSet<Transform> enableThese = new HashSet<Transform>();
            List<Transform> children = new List<Transform> { 
                disabledSprite,
                completeSprite,
                selectedCompleteSprite,
                collectSprite,
                cooldownSprite,
                inprogressSprite,
                selectedInProgressSprite
            };

            activeSprite = baseSprite;

            this.isSelected = isSelected;

            if (baseSprite == BaseSprite.disabledSprite) {
                enableThese.Add(disabledSprite);
            }
            if (baseSprite == BaseSprite.completeSprite) {
                enableThese.Add(completeSprite);
            }
            // A selected overlay is added only if its sprite exists; otherwise only the base
            // sprite shows.
            if (baseSprite == BaseSprite.completeSprite && isSelected && selectedCompleteSprite != null) {
                enableThese.Add(selectedCompleteSprite);
            }
            if (baseSprite == BaseSprite.collectSprite) {
                enableThese.Add(collectSprite);
            }
            if (baseSprite == BaseSprite.cooldownSprite) {
                enableThese.Add(cooldownSprite);
            }
            if (baseSprite == BaseSprite.inprogressSprite) {
                enableThese.Add(inprogressSprite);
            }
            if (baseSprite == BaseSprite.inprogressSprite && isSelected && selectedInProgressSprite != null) {
                enableThese.Add(selectedInProgressSprite);
            }

            // Every listed sprite is set on or off. A null entry is skipped silently when turning
            // off and logs an error only when asked to turn on.
            foreach (var child in children) {
                if (enableThese.Contains(child)) {
                    SetEnabled(child, true);
                }
                else {
                    SetEnabled(child, false);
                }
            }
            if (descriptionText != null) {
                SetEnabled(descriptionText, showDescription);
            }
        }

        return button;
    }

    public override void SetComplete(Mission mission) {
        // The complete state hides the description and keeps non-repeatable missions unclickable;
        // a null mission leaves the button enabled.
        UIButton button = SetupButtonForEnable(BaseSprite.completeSprite, false, false);
        if (button != null && mission != null) {
            if (!mission.repeatable) {
                button.isEnabled = false;
            }
        }
    }

    public override void SetInProgress(Mission mission) {
        SetupButtonForEnable(BaseSprite.inprogressSprite, false, true);
    }

    public override void SetCollect(Mission mission) {
        SetupButtonForEnable(BaseSprite.collectSprite, false, false);
    }

    public override void SetSelectedComplete(Mission mission) {
        UIButton button = SetupButtonForEnable(BaseSprite.completeSprite, true, false);
        if (button != null && mission != null) {
            if (!mission.repeatable) {
                button.isEnabled = false;
            }
        }
    }

    public override void SetSelectedInProgress(Mission mission) {
        // Same as SetInProgress, but also turns on the selected in-progress overlay when it
        // exists.
        SetupButtonForEnable(BaseSprite.inprogressSprite, true, true);
    }

    public override void SetDisabled(Mission mission) {
        UIButton button = SetupButtonForEnable(BaseSprite.disabledSprite, false, false);
        if (button != null) {
            // Disabled is the one state that always ends unclickable, since SetupButtonForEnable
            // has just enabled the button.
            button.isEnabled = false;
        }
    }

    public override void SetCooldown(Mission mission) {
        UIButton button = SetupButtonForEnable(BaseSprite.cooldownSprite, false, true);
        if (button != null) {
            // Clickability on cooldown follows the mission flag; the mission must be non-null
            // whenever a UIButton is present.
            if (mission.enableClickOnCooldown) {
                button.isEnabled = true;
            } else {
                button.isEnabled = false;
            }
        }
    }

    /// <summary>
    /// Toggles the whole GameObject, so children of the sprite follow it.
    /// </summary>
    void SetEnabled(Transform element, bool enabled) {
        if (element != null) {
            element.gameObject.SetActive(enabled);
        } 
        else if (enabled) {
            Debug.LogError("SetEnabled trying to enable on null element for Nodebutton "+ gameObject.name);
        }
    }

    /// <summary>
    /// Toggles only the component, so a label is hidden while its GameObject stays active.
    /// </summary>
    void SetEnabled(MonoBehaviour element, bool enabled) {
        if (element != null) {
            element.enabled = enabled;
        }
        else if (enabled) {
            Debug.LogError("SetEnabled trying to enable on null element for Nodebutton " + gameObject.name);
        }    
    }

    public override void SetHidden(Mission mission) {
        // Leaves activeSprite and isSelected unchanged, so a later call with the same state
        // reshows the object but does not re-toggle its sprites.
        NGUITools.SetActive(this.gameObject, false);
        RelatedObjectsSetEnabled(false);
    }

    public override void SetDescription(string desc) {
        if (descriptionText != null) {
            descriptionText.text = desc;
        }
    }

    /// <summary>
    /// Logs each null entry and carries on with the rest.
    /// </summary>
    protected void RelatedObjectsSetEnabled(bool isEnabled) {
        foreach (GameObject go in relatedGameObjects) {
            if (go != null) {
                NGUITools.SetActive(go, isEnabled);
            }
            else {
                Debug.LogError("RelatedObjectsSetEnabled called on null element for Nodebutton " + gameObject.name);
            }
        }
    }

    /// <summary>
    /// Has no behaviour in this class; it exists for subclasses to override.
    /// </summary>
    public virtual void SetMissionsCompleted(List<Mission> missions, List<Mission> missionsCompleted) {

    }
}
