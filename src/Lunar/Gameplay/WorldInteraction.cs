/*
 * Runs a scripted interaction as a step index that a subclass advances in Update, with helpers
 * that pause it and queue dialog. Index -1 means stopped, Start jumps to step 0, and GoTo jumps to
 * any step. Each jump to a step flushes the queued text, face, font, expression and icon to the
 * subclass's Unqueue methods. The wait helpers set a mode that ShouldWait checks each time it is
 * polled, and a prompt can itself jump to the step tied to the pressed button.
 */
using Lunar.Input;
using Lunar.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lunar.Gameplay
{
    public abstract class WorldInteraction<TileKind, ActionKind>
    {
        private WorldEntity<TileKind, ActionKind> _source;
        private PlayerInstance _playerInstance;
        private int _interactIndex = -1;
        public int Index { get { return _interactIndex; } }
        public Boolean Active { get { return _interactIndex >= 0; } }
        public WorldEntity<TileKind, ActionKind> Source { get { return _source; } }

        public void SetSource(WorldEntity<TileKind, ActionKind> entity)
        {
            _source = entity;
        }

        public PlayerInstance playerInstance { get { return _playerInstance; } }
        public PlayerState playerState { get { return playerInstance.State; } }

        /// <summary>
        /// Calls the virtual Stop, so a subclass override of Stop runs before the subclass
        /// constructor body has run.
        /// </summary>
        public WorldInteraction(PlayerInstance playerInstance)
        {
            _playerInstance = playerInstance;
            Stop();
        }

        #region Abstract

        public abstract bool Update();

        #endregion

        #region Status
        protected bool _blocked;
        public bool Blocked { get { return _blocked; } }

        #endregion

        #region Control

        public void Start()
        {
            GoTo(0);
        }

        public virtual void Stop()
        {
            GoTo(-1);
            _waitMode = InteractionWaitMode.None;
        }

        /// <summary>
        /// Only non-negative targets flush the queue; stopping with -1 leaves queued dialog in
        /// place for the next jump. An empty expression slot still sends "normal", and an icon of 0
        /// or below sends -1.
        /// </summary>
        public void GoTo(Int32 index)
        {
            if (index >= 0)
            {
                if (_queuedText != null)
                {
                    UnqueueText(_queuedText);
                    _queuedText = null;
                }

                if (_queuedFace != null)
                {
                    UnqueueFace(_queuedFace);
                    _queuedFace = null;
                }

                if (_queuedFont != null)
                {
                    UnqueueFont(_queuedFont);
                    _queuedFont = null;
                }

                if (_queuedExpression != null)
                {
                    UnqueueExpression(_queuedExpression);
                    _queuedExpression = null;
                }
                else
                {
                    UnqueueExpression("normal");
                }

                if (_queuedIcon > 0)
                {
                    UnqueueIcon(_queuedIcon);
                    _queuedIcon = 0;
                }
                else
                {
                    UnqueueIcon(-1);
                }
            }
            _interactIndex = index;
        }

        #endregion

        #region Waiting and dialog

        protected bool _busy;
        public bool Busy { get { return _busy; } }

        protected InteractionWaitMode _waitMode;
        float _waitValue;
        protected Dictionary<string, int> _waitOptions;

        public bool Waiting
        {
            get { return _waitMode != InteractionWaitMode.None; }
        }

        public void WaitForKey()
        {
            _waitMode = InteractionWaitMode.Key;
        }

        public void Prompt(Dictionary<string, int> options)
        {
            _waitMode = InteractionWaitMode.Prompt;
            _waitOptions = options;
        }

        public void Wait(float seconds)
        {
            _waitMode = InteractionWaitMode.Time;
            // Stores an absolute deadline: a call at time 10.0 with 1.5 waits until 11.5.
            _waitValue = Time.time + seconds;
        }

        /// <summary>
        /// Busy overrides every wait mode. ShouldWait never clears _waitMode, so Waiting stays true
        /// until Stop or a subclass resets it.
        /// </summary>
        public bool ShouldWait()
        {
            if (_busy)
            {
                return true;
            }

            switch (_waitMode)
            {
                case InteractionWaitMode.Key:
                    return !playerInstance.Input.primaryAction.WasPressed;

                case InteractionWaitMode.Prompt:
                    // Options are matched to buttons in the dictionary's enumeration order: the
                    // first to PrimaryAction, then Cancel, SecondaryAction and TertiaryAction. Any
                    // further option maps to InputButtonKind.None. The first pressed match jumps
                    // to its step and ends the wait for this poll.
                    int index = 0;
                    foreach (var kvp in _waitOptions)
                    {
                        var button = GetButtonFromPrompt(index++);
                        if (playerInstance.Input.Buttons[button].WasPressed)
                        {
                            GoTo(kvp.Value);
                            return false;
                        }
                    }
                    return true;

                case InteractionWaitMode.Time:
                    return Time.time < _waitValue;

                default:
                    return false;
            }
        }

        protected InputButtonKind GetButtonFromPrompt(int index)
        {
            switch (index)
            {
                case 0: return InputButtonKind.PrimaryAction;
                case 1: return InputButtonKind.Cancel;
                case 2: return InputButtonKind.SecondaryAction;
                case 3: return InputButtonKind.TertiaryAction;
                default: return InputButtonKind.None;
            }
        }

        // dialog

        string _queuedFace;
        int _queuedIcon;
        string _queuedText;
        string _queuedExpression;
        string _queuedFont;

        protected abstract void UnqueueText(string text);
        protected abstract void UnqueueFont(string font);
        protected abstract void UnqueueFace(string face);
        protected abstract void UnqueueExpression(string expression);
        protected abstract void UnqueueIcon(int iconID);

        /// <summary>
        /// Only values above 0 count as a queued icon when GoTo flushes the queue.
        /// </summary>
        public void SetDialogIcon(int iconID)
        {
            _queuedIcon = iconID;
        }

        public void ShowDialog(string text, bool waitForKey = true)
        {
            _queuedText = text;

            // An existing prompt or timed wait is kept, so the key wait is added only when nothing
            // else is pending.
            if (waitForKey && _waitMode == InteractionWaitMode.None)
            {
                WaitForKey();
            }
        }

        public void SetDialogExpression(string expression)
        {
            _queuedExpression = expression;
        }

        public void SetDialogFace(string face, string font)
        {
            _queuedFace = face;
            _queuedFont = font;
        }

        /// <summary>
        /// Clears the face at once instead of waiting for the next GoTo, and drops any face still
        /// queued.
        /// </summary>
        public void HideDialogFace()
        {
            UnqueueFace(null);
            _queuedFace = null;
        }

        #endregion
    }
}
