/*
 * Polls Rewired's player 0 each frame and, for every InputAction whose button went down, raises
 * GameEvent with a direction of -1, 1 or 0. The first instance persists across scenes and serves
 * as I; later ones destroy themselves. It also holds the current InputContext, the focused
 * Transform and a stack of saved selections, and it can block input outright or for a few seconds.
 * Focus moves follow each Selectable's navigation map, then fall back to the order of selectables
 * under the nearest CanvasGroup ancestor.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace InputManager
{
    /// <summary>
    /// Each name is passed to Rewired as the action name through ToString, so renaming a value
    /// breaks its binding.
    /// </summary>
    public enum InputAction
    {
        FIRE,
        FIRE2,
        FIRE_LEFT,
        FIRE_RIGHT,
        CANCEL,
        CANCEL2,
        UP,
        DOWN,
        LEFT,
        RIGHT,
        OPTIONS,
        PUNCH_LEFT,
        PUNCH_RIGHT,
        SPEED_UP
    }

    public enum InputContext
    {
        INTRO,
        LANGUAGE,
        SETTINGS,
        INFO,
        COMMANDS,
        WARNING,
        STORY_STATE,
        RESULTS,
        STANDINGS,
        DIALOGUE,
        MATCH
    }

    /// <summary>
    /// Reads Rewired's player 0 every frame and raises the actions to the scene's InputScene; keeps the context and the focus.
    /// </summary>
    public class InputCollectRemapRaise : MonoBehaviour
    {
        public delegate void InputEvent(InputAction inputAction, int direction);
        public event InputEvent GameEvent;

        public static InputCollectRemapRaise I;

        const string SLOW_DOWN_ID = "InputSlowDown";
        /// <summary>
        /// Cached once so Update does not allocate a new array each frame; its order is the order
        /// in which same-frame presses are raised.
        /// </summary>
        static readonly InputAction[] Actions = (InputAction[])System.Enum.GetValues(typeof(InputAction));

        InputContext context = InputContext.INTRO;
        Transform focused;
        /// <summary>
        /// A stack, so nested SaveSelection and SelectLast calls restore in reverse order.
        /// </summary>
        readonly Stack<Transform> savedSelections = new Stack<Transform>();
        bool inputEnabled = true;
        Player player;

        void Awake()
        {
            if (I == null)
            {
                I = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        void Update()
        {
            // Fetched lazily and retried each frame until Rewired returns a player.
            if (player == null)
            {
                player = ReInput.players.GetPlayer(0);
                if (player == null)
                    return;
            }
            foreach (InputAction action in Actions)
            {
                if (!player.GetButtonDown(action.ToString()))
                    continue;
                // While input is blocked or nobody listens, the rest of this frame's presses are
                // dropped, not queued.
                if (!inputEnabled || GameEvent == null)
                    return;
                GameEvent(action, Direction(action));
            }
        }

        static int Direction(InputAction action)
        {
            switch (action)
            {
                case InputAction.UP:
                case InputAction.LEFT:
                    return -1;
                case InputAction.DOWN:
                case InputAction.RIGHT:
                    return 1;
            }
            return 0;
        }

        #region Context

        public void SetContext(InputContext newContext, Transform focus = null)
        {
            context = newContext;
            if (focus != null)
                ForceFocus(focus);
        }

        public InputContext GetCurrentContext()
        {
            return context;
        }

        public bool IsContext(InputContext aContext)
        {
            return context == aContext;
        }

        #endregion

        #region Gating

        public void EnableInput(bool enable = true)
        {
            // Killing the pending slow-down restore keeps a delayed call from re-enabling input
            // after an explicit disable.
            DOTween.Kill(SLOW_DOWN_ID);
            inputEnabled = enable;
        }

        /// <summary>Blocks the input now and gives it back after the given seconds</summary>
        public void SlowDownInput(float seconds = 0.5f)
        {
            EnableInput(false);
            // The third argument makes the delay ignore Time.timeScale; the id lets EnableInput
            // cancel it, so a second slow-down restarts the wait.
            DOVirtual.DelayedCall(seconds, () => inputEnabled = true, true).SetId(SLOW_DOWN_ID);
        }

        #endregion

        #region Focus

        public void ForceFocus(Transform target)
        {
            focused = target;
        }

        public Transform GetFocused()
        {
            // Unity's null comparison turns a destroyed Transform into a real null here.
            return focused != null ? focused : null;
        }

        public bool HasFocus()
        {
            return focused != null && focused.gameObject.activeInHierarchy;
        }

        public void SaveSelection()
        {
            savedSelections.Push(GetFocused());
        }

        /// <summary>
        /// Pops until a live entry is found, discarding destroyed ones; with an empty stack the
        /// focus is left unchanged.
        /// </summary>
        public void SelectLast()
        {
            while (savedSelections.Count > 0)
            {
                Transform last = savedSelections.Pop();
                if (last != null)
                {
                    ForceFocus(last);
                    return;
                }
            }
        }

        public void FocusNextByMap(bool loop = true)
        {
            MoveFocus(1, false, loop, false);
        }

        public void FocusPreviousByMap(bool loop = true)
        {
            MoveFocus(-1, false, loop, false);
        }

        public void FocusNextByMapHorizontal(int direction, bool loop, bool allowNotInteractable)
        {
            MoveFocus(direction, true, loop, allowNotInteractable);
        }

        public void FocusNextByMapVertical(int direction, bool loop, bool allowNotInteractable)
        {
            MoveFocus(direction, false, loop, allowNotInteractable);
        }

        /// <summary>
        /// Follows the selectables' navigation map: the one it names in that direction, else (unless the map is explicit)
        /// the next of the selectables in the focused one's panel. With nothing focused, the scene's default gets the focus.
        /// </summary>
        void MoveFocus(int direction, bool horizontal, bool loop, bool allowNotInteractable)
        {
            if (direction == 0)
                return;
            Selectable current = HasFocus() ? focused.GetComponent<Selectable>() : null;
            if (current == null)
            {
                FocusDefault();
                return;
            }
            Selectable next = current;
            // Walks at most 64 neighbours, skipping non-interactable ones unless allowed, and
            // gives up on a null neighbour or when the walk comes back to the start.
            for (int guard = 0; guard < 64; guard++)
            {
                next = Neighbour(next, direction, horizontal, loop);
                if (next == null || next == current)
                    return;
                if (allowNotInteractable || next.interactable)
                {
                    ForceFocus(next.transform);
                    return;
                }
            }
        }

        /// <summary>The scene's default selection, or when that one is hidden the first shown in its panel</summary>
        void FocusDefault()
        {
            InputScene scene = FindObjectOfType<InputScene>();
            Transform target = scene != null ? scene.GetDefaultSelected() : null;
            if (target == null)
                return;
            if (!target.gameObject.activeInHierarchy)
            {
                // Falls back to the first interactable selectable under the hidden default's
                // panel, in hierarchy order.
                Selectable first = PanelOf(target).GetComponentsInChildren<Selectable>().FirstOrDefault(s => s.interactable);
                if (first == null)
                    return;
                target = first.transform;
            }
            ForceFocus(target);
        }

        /// <summary>
        /// Climbs from the parent to the nearest ancestor with a CanvasGroup, or to the root; the
        /// element must have a parent.
        /// </summary>
        static Transform PanelOf(Transform element)
        {
            Transform panel = element.parent;
            while (panel.parent != null && panel.GetComponent<CanvasGroup>() == null)
                panel = panel.parent;
            return panel;
        }

        static Selectable Neighbour(Selectable from, int direction, bool horizontal, bool loop)
        {
            Navigation nav = from.navigation;
            Selectable mapped = horizontal ? (direction > 0 ? nav.selectOnRight : nav.selectOnLeft) : (direction > 0 ? nav.selectOnDown : nav.selectOnUp);
            // Vertical moves with no up or down link use the right or left link, so a horizontal
            // row also answers UP and DOWN.
            if (mapped == null && !horizontal)
                mapped = direction > 0 ? nav.selectOnRight : nav.selectOnLeft;
            if (mapped != null && mapped.gameObject.activeInHierarchy)
                return mapped;
            // An explicit map with no usable link stops here; other modes fall through to the
            // panel order.
            if (nav.mode == Navigation.Mode.Explicit)
                return null;
            List<Selectable> group = new List<Selectable>();
            foreach (Selectable s in PanelOf(from.transform).GetComponentsInChildren<Selectable>())
            {
                // The start is kept even when hidden so IndexOf finds it; other selectables count
                // only if active.
                if (s == from || s.gameObject.activeInHierarchy)
                    group.Add(s);
            }
            int at = group.IndexOf(from) + (direction > 0 ? 1 : -1);
            if (at < 0 || at >= group.Count)
            {
                if (!loop)
                    return null;
                // With loop, stepping past the ends wraps: going forward from index 2 of 3 gives
                // 3, which becomes (3 + 3) % 3 = 0; going back from 0 gives -1, which becomes 2.
                at = (at + group.Count) % group.Count;
            }
            return group[at];
        }

        #endregion
    }
}
