/*
 * Drives a fixed, linear tutorial and a set of one-time tips, and saves and restores progress as a
 * dictionary. Callers read CurrentStep, call AdvanceStep once its finish condition is met, and
 * fetch each tip at most once through ActivateTip. Leaving a step that has a CheckPoint records
 * its index, and on load Deserialize resumes at that checkpoint plus its SkipStepsNumber,
 * replacing the resume step with a swipe prompt to the checkpoint's screen. Skip, or advancing
 * past the last step, sets IsFinished, after which AdvanceStep returns false. Tips already shown
 * are saved by numeric key and removed again on load.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Tutorial
{
    public class Model : IPlistSerializable
    {
        /// <summary>
        /// Filled in the constructor. Deserialize may overwrite one entry with a resume prompt, so
        /// after a load the list can differ from the one built here.
        /// </summary>
        private readonly List<Step> _steps;
        
        /// <summary>
        /// Stays within 0 to Count-1, because AdvanceStep stops at the last step and Deserialize
        /// assigns only checked values. CurrentStep therefore never indexes past the end.
        /// </summary>
        private int _currentStepIndex;

        /// <summary>
        /// Index of the most recent CheckPoint step the player has left, and the only position that
        /// gets saved. The value 0 doubles as no checkpoint yet, since AdvanceStep never records
        /// index 0.
        /// </summary>
        private int _lastCheckPoint;

        /// <summary>
        /// Keys of tips already shown, stored as boxed ints so the list can be saved directly.
        /// Deserialize replaces it with the list it loads.
        /// </summary>
        private List<object> _activatedTipKeyList = new List<object>();

        /// <summary>
        /// Tips not yet shown. An entry is removed when it is activated, or when the loaded data
        /// marks it as already activated.
        /// </summary>
        private readonly Dictionary<TipKeyType, Tip> _tips;

        public Model()
        {
            // The list holds 39 steps, indices 0 to 38, with checkpoints at 1, 2, 3, 20, 25, 30,
            // 32 and 36. SkipStepsNumber sets how far past the checkpoint a reload resumes, and
            // with none set it resumes on the checkpoint step itself. Example: leaving step 30
            // (skip 1) saves 30, and a reload resumes at 31, the production timer, shown as a
            // swipe prompt to BoutiqueScreen. Steps 20 and 36 skip 2, so reloads land on 22 and on
            // 38, and landing on 38, the last index, marks the tutorial finished instead.
            _steps = new List<Step>
            {
                new Step
                {
                    // Step 0 has no CheckPoint. A reload whose saved checkpoint is 0 restarts here
                    // with the list unchanged.
                    Message = "Hi, I'm Anna, your Studio Assistant. Let me show you around.",
                    FinishCondition = FinishConditionType.ScreenTap
                },
                new Step
                {
                    Message = "Swipe left to move to your Studio.",
                    FinishCondition = FinishConditionType.ScreenFocus,
                    FinishScreenId = "StudioScreen",
                    SwipeDirection = SwipeDirectionType.Left,
                    CheckPoint = new CheckPoint
                        {
                            ScreenId = "StudioScreen",
                        }
                },
                new Step
                {
                    Message = @"This is your Studio. I'm so excited to help you design clothing here. Swipe left to check out your Boutique.",
                    FinishCondition = FinishConditionType.ScreenFocus,
                    FinishScreenId = "BoutiqueScreen",
                    SwipeDirection = SwipeDirectionType.Left,
                    CheckPoint = new CheckPoint
                        {
                            ScreenId = "BoutiqueScreen",
                        }
                },
                new Step
                {
                    Message = @"This is your Boutique. It may look small now, but we'll expand it to fit all your best Designs. Swipe right to go back to the Studio.",
                    FinishCondition = FinishConditionType.ScreenFocus,
                    FinishScreenId = "StudioScreen",
                    SwipeDirection = SwipeDirectionType.Right,
                    CheckPoint = new CheckPoint
                        {
                            ScreenId = "StudioScreen",
                        }
                },
                new Step
                {
                    Message = "In the lower left is your Client List which holds all your clients' data. Tap it to view your clients.",
                    FinishCondition = FinishConditionType.ScreenTap
                },
                new Step
                {
                    FinishCondition = FinishConditionType.ButtonTap,
                    FinishButtonTag = ButtonTag.Rolodex,
                    HighlightButtonTag = ButtonTag.Rolodex
                },
                new Step
                {
                    StartDelay = 1f,
                    Message = "This is your first client. Tap to see her profile.",
                    FinishCondition = FinishConditionType.ButtonTap,
                    FinishButtonTag = ButtonTag.Rolodex_FirstClient,
                    HighlightButtonTag = ButtonTag.Rolodex_FirstClient
                },
                new Step
                {
                    StartDelay = .5f,
                    Message = "Tap the client's request.",
                    FinishCondition = FinishConditionType.ButtonTap,
                    FinishButtonTag = ButtonTag.Rolodex_FirstRequest,
                    HighlightButtonTag = ButtonTag.Rolodex_FirstRequest,
                },
                new Step
                {
                    StartDelay = .5f,
                    Message = "This is a Client Request. Complete it to earn rewards from the client.",
                    FinishCondition = FinishConditionType.ScreenTap,
                },
                new Step
                {
                    Message = "Displayed here are the requirements and rewards for completing this request.",
                    FinishCondition = FinishConditionType.ScreenTap, 
                },
                new Step
                {
                    Message = "Tap Accept to start the request.",
                    FinishCondition = FinishConditionType.ScreenTap,
                },
                new Step
                {
                    FinishCondition = FinishConditionType.ScreenFocus,
                    FinishScreenId = "ListScreen",
                    ActiveButtonsTags = new List<ButtonTag>{ButtonTag.RequestView_Accept},
                    HighlightButtonTag = ButtonTag.RequestView_Accept
                },
                new Step
                {
                    Message = "Tap on a Dress template to take a closer look.",
                    FinishCondition = FinishConditionType.ScreenFocus,
                    FinishScreenId = "ConfirmClothesModelScreen",
                    ActiveButtonsTags = new List<ButtonTag> { ButtonTag.ListScreen_Item }
                },
                new Step
                {
                    Message = "Tap Select to begin designing using this template.",
                    FinishCondition = FinishConditionType.ScreenTap,
                },
                new Step
                {
                    FinishCondition = FinishConditionType.ScreenFocus,
                    FinishScreenId = "DesignScreen",
                    ActiveButtonsTags = new List<ButtonTag> { ButtonTag.ConfirmClothesModelScreen_Select },
                    HighlightButtonTag = ButtonTag.ConfirmClothesModelScreen_Select
                },
                new Step
                {
                    Message = "This is the Design Screen. Tap Next to add a material to the first section.",
                    FinishCondition = FinishConditionType.ScreenFocus,
                    FinishScreenId = "ListMaterialsScreen",
                    ActiveButtonsTags = new List<ButtonTag> { ButtonTag.DesignScreen_Next },
                    HighlightButtonTag = ButtonTag.DesignScreen_Next
                },
                new Step
                {
                    Message = "Tap on any thumbnail to display all available materials in the category.",
                    FinishCondition = FinishConditionType.ScreenFocus,
                    FinishScreenId = "ListMaterialsScreen",
                    ActiveButtonsTags = new List<ButtonTag>{ ButtonTag.MaterialList_Item }
                },
                new Step
                {
                    Message = "Select a material just like you did for the Dress template.",
                    FinishCondition = FinishConditionType.ScreenFocus,
                    FinishScreenId = "DesignScreen",
                    ActiveButtonsTags = new List<ButtonTag>{ ButtonTag.MaterialList_Item }
                },
                new Step
                {
                    Message = "Tap Apply to add the material to Section 1.",
                    FinishCondition = FinishConditionType.ButtonTap,
                    FinishButtonTag = ButtonTag.DesignScreen_Apply,
                    HighlightButtonTag = ButtonTag.DesignScreen_Apply
                },
                new Step
                {
                    Message = "Tap the Done button to save this design and complete the Client Request.",
                    FinishCondition = FinishConditionType.ButtonTap,
                    FinishButtonTag = ButtonTag.DesignScreen_Done,
                    HighlightButtonTag = ButtonTag.DesignScreen_Done
                },
                new Step
                {
                    FinishCondition = FinishConditionType.DesignCreated,
                    ActiveButtonsTags = new List<ButtonTag> { ButtonTag.TextInputPopup_Save },
                    HighlightButtonTag = ButtonTag.TextInputPopup_Save,
                    CheckPoint = new CheckPoint
                    {
                        ScreenId = "StudioScreen",
                        SkipStepsNumber = 2
                    }
                },
                new Step
                {
                    Message = "Go back to the Studio.",
                    FinishCondition = FinishConditionType.ScreenTap
                },
                new Step
                {
                    FinishCondition = FinishConditionType.ScreenFocus,
                    FinishScreenId = "StudioScreen",
                    ActiveButtonsTags = new List<ButtonTag>{ ButtonTag.RequestResolution_ToStudio },
                    HighlightButtonTag = ButtonTag.RequestResolution_ToStudio
                },
                new Step
                {
                    Message = "The client is very happy and you've been given bonus Style Points for discovering a hidden taste.",
                    FinishCondition = FinishConditionType.ScreenTap
                },
                new Step
                {
                    Message = "Keep experimenting to uncover all of your client's hidden traits. Earn enough SP to gain a level.",
                    FinishCondition = FinishConditionType.ScreenTap
                },
                new Step
                {
                    Message = "It's time to make money. Swipe left to move to your boutique.",
                    FinishCondition = FinishConditionType.ScreenFocus,
                    FinishScreenId = "BoutiqueScreen",
                    SwipeDirection = SwipeDirectionType.Left,
                    CheckPoint = new CheckPoint
                        {
                            ScreenId = "BoutiqueScreen",
                        }
                },
                new Step
                {
                    Message = "Tap the mannequin to choose one of your designs to produce.",
                    FinishCondition = FinishConditionType.ScreenFocus,
                    FinishScreenId = "ListScreen",
                    ActiveButtonsTags = new List<ButtonTag> { ButtonTag.Boutique_Mannequin },
                    HighlightButtonTag = ButtonTag.Boutique_Mannequin
                },
                new Step
                {
                    Message = "Select the Dress category.",
                    FinishCondition = FinishConditionType.ButtonTap,
                    FinishButtonTag = ButtonTag.ListScreen_Item,
                },
                new Step
                {
                    Message = "Select the Dress you just finished.",
                    FinishCondition = FinishConditionType.ButtonTap,
                    FinishButtonTag = ButtonTag.ListScreen_Item,
                },
                new Step
                {
                    Message = "Tap on \"3 min\" to begin a bargain production run of this Dress.",
                    FinishCondition = FinishConditionType.ScreenTap,
                    ActiveButtonsTags = new List<ButtonTag>{ ButtonTag.ListScreen_Item }
                },
                new Step
                {
                    FinishCondition = FinishConditionType.ScreenFocus,
                    FinishScreenId = "BoutiqueScreen",
                    ActiveButtonsTags = new List<ButtonTag>{ ButtonTag.ProductionLevelItem, ButtonTag.ListScreen_Item },
                    HighlightButtonTag = ButtonTag.ProductionLevelItem,
                    CheckPoint = new CheckPoint
                    {
                        ScreenId = "BoutiqueScreen",
                        SkipStepsNumber = 1
                    }
                },
                new Step
                {
                    TimerDelay = GameBalance.TutorialProductionTime,
                    FinishCondition = FinishConditionType.Timer,
                },
                new Step
                {
                    Message = "Tap the mannequin to begin selling.",
                    FinishCondition = FinishConditionType.ButtonTap,
                    FinishButtonTag = ButtonTag.Boutique_Mannequin,
                    HighlightButtonTag = ButtonTag.Boutique_Mannequin,
                    CheckPoint = new CheckPoint
                    {
                        ScreenId = "BoutiqueScreen",
                        SkipStepsNumber = 1
                    }
                },
                new Step
                {
                    Message = "Tap the Coins and Stars to collect bonus Cash and Style Points!",
                    FinishCondition = FinishConditionType.RewardsCollected,
                    ActiveButtonsTags = new List<ButtonTag>{ ButtonTag.RewardBox_Reward }
                },
                new Step
                {
                    Message = "Tap the mannequin to bring up the management bar.",
                    FinishCondition = FinishConditionType.ButtonTap,
                    FinishButtonTag = ButtonTag.Boutique_Mannequin,
                    HighlightButtonTag = ButtonTag.Boutique_Mannequin,
                },
                new Step
                {
                    Message = "Tap the Rush Sale button to quickly sell out.",
                    FinishCondition = FinishConditionType.ButtonTap,
                    FinishButtonTag = ButtonTag.RushSale,
                    HighlightButtonTag = ButtonTag.RushSale,
                },
                new Step
                {
                    StartDelay = 0.5f,
                    FinishCondition = FinishConditionType.ButtonTap,
                    FinishButtonTag = ButtonTag.Popup_Ok,
                    HighlightButtonTag = ButtonTag.Popup_Ok,
                    CheckPoint = new CheckPoint
                    {
                        ScreenId = "BoutiqueScreen",
                        SkipStepsNumber = 2
                    }
                },
                new Step
                {
                    TimerDelay = GameBalance.RushSaleTime,
                    FinishCondition = FinishConditionType.Timer
                },
                new Step
                {
                    Message = "Your design has just sold out. Restock your Boutique, or fill another Client Request to earn more Coins and Style Points.",
                    FinishCondition = FinishConditionType.ScreenTap,
                }
            };

            // AppModel.Instance must be ready when a model is built, because the tip strings below
            // are formatted once, here, from these balance values.
            var gameBalance = AppModel.Instance.GameBalance;
            double commissionXPModifier = gameBalance.CommissionXPModifier;
            double commissionCoinModifier = gameBalance.CommissionCoinModifier;
            int commissionCost = gameBalance.CommissionCost;
            // Example: a cost of 1 gives "gift card" and 3 gives "gift cards"; a cost of 0 also
            // gives "gift card".
            string giftCardsWord = commissionCost > 1 ? "gift cards" : "gift card";

            // When the two modifiers are equal, for example 2 and 2, the second special-request
            // message names a single multiplier for SP and Coins. Otherwise, for example 2 and
            // 1.5, it names each one separately.
            _tips = new Dictionary<TipKeyType, Tip>
            {
                {
                    TipKeyType.LevelUp, new Tip
                    {
                        Messages = new List<string>
                        {
                            "Congratulations you've leveled up! Here you can see what rewards you've earned!"
                        }
                    }
                },
                {
                    TipKeyType.SpecialRequest, new Tip
                    {
                        Messages = new List<string>
                        {
                            string.Format("This is a special order.  For {0} {1} you can use this piece of premium content for one design.", commissionCost, giftCardsWord),
                            commissionXPModifier == commissionCoinModifier
                                ? string.Format("Doing a special order will give you {0} times the normal amount of SP and Coins.", commissionXPModifier)
                                : string.Format("Doing a special order will give you {0} times the normal amount of SP and {1} times the number of Coins", commissionXPModifier, commissionCoinModifier)
                        }
                    }
                },
                {
                    TipKeyType.SwipingTutorial, new Tip
                    {
                        Messages = new List<string>
                        {
                            "This is the profile you've built on one of your clients. You can swipe left and right to view other clients' profiles."
                        }
                    }
                },
                {
                    TipKeyType.FirstScratch, new Tip
                    {
                        Messages = new List<string>
                        {
                            "This is the Bonus Screen, where you can see the Grand Prize.",
                            "Some Bonus Tasks will reward you with an extra scratch on the Scratch and Win card!"
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the step list and tips exist before
        /// Deserialize edits them.
        /// </summary>
        public Model(Dictionary<string, object> data) : this()
        {
            Deserialize(data);
        }

        /// <summary>
        /// Returns the live list entry, which after a reload may be the swipe prompt rather than
        /// the original step.
        /// </summary>
        public Step CurrentStep
        {
            get
            {
                return _steps[_currentStepIndex];
            }
        }

        /// <summary>
        /// Set by Skip, by advancing from the last step, or by Deserialize, and it is part of the
        /// saved data.
        /// </summary>
        public bool IsFinished { get; private set; }

        /// <summary>
        /// Raised from AdvanceStep when it leaves the last step. Skip and loading a finished state
        /// do not raise it.
        /// </summary>
        public event Action OnTutorialCompleted;

        public event Action OnTutorialSkiped;

        public Dictionary<string, object> Serialize()
        {
            // Position is saved only as the last checkpoint, not the current step, so steps done
            // after a checkpoint are repeated after a reload. The tip list goes in as the same
            // list object, not a copy.
            var result = new Dictionary<string, object>
                {
                    { "lastCheckPoint", _lastCheckPoint },
                    { "isFinished", IsFinished },
                    { "activatedTipKeyList", _activatedTipKeyList }
                };
            return result;
        }

        public void Deserialize(Dictionary<string, object> data)
        {
            // Tips are restored before the finished check, so they stay used up even when the
            // tutorial is finished. Each stored key must unbox as int, or the cast throws.
            if (!data.ContainsKey("activatedTipKeyList"))
                UnityEngine.Debug.LogWarning("activatedTipKeyList key not found");
            else
            {
                _activatedTipKeyList = (List<object>)data["activatedTipKeyList"];
                foreach (var key in _activatedTipKeyList)
                    _tips.Remove((TipKeyType)(int)key);
            }

            // Without isFinished, loading stops here and the step position is left as it was.
            if (!data.ContainsKey("isFinished"))
            {
                UnityEngine.Debug.LogWarning("isFinished key not found");
                return;
            }

            IsFinished = (bool)data["isFinished"];

            // A finished tutorial needs no position, so lastCheckPoint is not read.
            if (IsFinished)
                return;

            if (!data.ContainsKey("lastCheckPoint"))
            {
                UnityEngine.Debug.LogWarning("lastCheckPoint key not found");
                return;
            }

            int currentStepIndex;
            var lastCheckPoint = currentStepIndex = (int)data["lastCheckPoint"];
            // Out-of-range values, such as -1 or 39 for the 39-step list, are logged and otherwise
            // ignored. The position is left unchanged, which is step 0 when this runs from the
            // constructor.
            if (lastCheckPoint < 0 || lastCheckPoint > _steps.Count - 1)
            {
                UnityEngine.Debug.LogWarning("Invalid current tutorial step index. Resetting current step to the first one.");
                return;
            }

            // A saved value of 0 means no checkpoint was passed, so the list is left untouched and
            // play resumes at step 0.
            if (lastCheckPoint > 0)
            {
                // The saved index must point at a step with a CheckPoint and a screen id.
                // Otherwise loading stops with the position unchanged.
                var checkPoint = _steps[lastCheckPoint].CheckPoint;
                if (checkPoint == null)
                {
                    UnityEngine.Debug.LogError("Invalid check point. Resetting current step to the first one.");
                    return;
                }
                if (string.IsNullOrEmpty(checkPoint.ScreenId))
                {
                    UnityEngine.Debug.LogError("Invalid check point screen id. Resetting current step to the first one.");
                    return;
                }
                
                // Example: a saved 20 with SkipStepsNumber 2 gives a resume index of 22.
                currentStepIndex += checkPoint.SkipStepsNumber;
                // Landing on or past the last index counts as finished. For example, 36 + 2 = 38
                // is the final step, so that step is never shown after a reload.
                if (currentStepIndex >= _steps.Count - 1)
                {
                    IsFinished = true;
                    return;
                }
                // The resume step is replaced so that play restarts by swiping to the checkpoint's
                // screen. The prompt always uses SwipeDirectionType.Left and carries none of the
                // original step's other settings.
                _steps[currentStepIndex] = new Step
                    {
                        Message = "Please swipe to the " + checkPoint.ScreenId + " screen to continue tutorial.",
                        FinishCondition = FinishConditionType.ScreenFocus,
                        FinishScreenId = checkPoint.ScreenId,
                        SwipeDirection = SwipeDirectionType.Left
                    };
            }

            // The position fields are written only after every check passes, so a load that stops
            // early never changes them.
            _lastCheckPoint = lastCheckPoint;
            _currentStepIndex = currentStepIndex;
        }

        public bool AdvanceStep()
        {
            // Advancing from the last step raises OnTutorialCompleted once, before IsFinished is set,
            // so handlers still read false. The index stays on the last step.
            if (_currentStepIndex == _steps.Count-1 && !IsFinished)
            {
                if (OnTutorialCompleted != null)
                    OnTutorialCompleted();
                IsFinished = true;
            }
            if (IsFinished)
                return false;

            // Records the step being left if it has a CheckPoint. Index 0 is excluded, which keeps
            // 0 free to mean no checkpoint. Example: advancing from 25 sets _lastCheckPoint to 25
            // and moves to 26.
            if (_currentStepIndex > 0)
                if (_steps[_currentStepIndex].CheckPoint != null)
                    _lastCheckPoint = _currentStepIndex;

            // This never passes the last index, because at Count-1 the method has already returned
            // false.
            _currentStepIndex++;
            return true;
        }

        public bool ActivateTip(TipKeyType tipKey, out Tip tip)
        {
            // Each tip is handed out once. A second call with the same key, or a call after
            // loading a list that contains the key, returns false.
            if (!_tips.TryGetValue(tipKey, out tip))
                return false;

            _tips.Remove(tipKey);
            // Stored as int to match the cast Deserialize uses when it reads the list back.
            _activatedTipKeyList.Add((int)tipKey);

            return true;
        }

        public void Skip()
        {
            // Finishes without raising OnTutorialCompleted. OnTutorialSkiped is raised after
            // IsFinished is set, so its handlers read true, and it is raised on every call.
            IsFinished = true;

            if (OnTutorialSkiped != null)
                OnTutorialSkiped();
        }
    }
}
