// Stand-in for Rewired's host of the platform's element identifier tool: a component that shows the joysticks' elements as text.
using Rewired.Interfaces;
using UnityEngine;

namespace Rewired.Components {
    /// <summary>Creates the platform's element identifier tool, updates it every frame and shows its text in the object's Text.</summary>
    public class ElementIdentifier : MonoBehaviour {
        private readonly Internal.GUIText guiText = new Internal.GUIText();
        private IElementIdentifierTool tool;
        private UnityEngine.UI.Text text;

        private void Awake() {
            text = gameObject.AddComponent<UnityEngine.UI.Text>();
            if (Application.platform != RuntimePlatform.OSXPlayer) return;
            tool = ReInput.GetPlatformInitializer().CreateTool("OSX");
            tool.Initialize(guiText);
        }

        private void Update() {
            if (tool == null) return;
            tool.Update();
            text.text = guiText.text;
        }

        private void OnDestroy() {
            if (tool != null) tool.OnDestroy();
            tool = null;
        }
    }
}
