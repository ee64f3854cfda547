/*
 * Debug version of the emulator manager that keeps one instance, runs Setup in Awake and shows a
 * panel with one button per loaded config. Each button stops the current action and applies that
 * config again from Resources. Two toggles flip ActionSuccessful and DefenceKeepsPossession for
 * the next TestCurrent run and show their values, and the completion hooks only log the result.
 */
using DG.Debugging;
using DG.DeInspektor.Attributes;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace FootballDrama
{
    public class EmulatorManagerWithTester : EmulatorManager
    {


        [DeHeader("Tester specific", "FFFFFFFF", "9F9F9FFF", FontStyle.Bold)]
        public RectTransform DebugPanel;
        public RectTransform ConfigButtonPanel;
        public Button ConfigButtonPrefab;


        public TextMeshProUGUI SuccessButtonText;
        public TextMeshProUGUI KeepButtonText;


        // #########################################
        // ########################################
        // #######################################
        public static EmulatorManagerWithTester I;


        void Awake()
        {
            // The first instance registers and runs Setup in Awake, before any FieldActor.Start
            // calls I(); later duplicates destroy their GameObject.
            if (I == null)
            {
                I = this;
                Setup();
            }
            else
            {

                Debug.Log("EmulatorManagerWithTester duplicated instance");


                Destroy(gameObject);
            }
        }

        void Start()
        {
            // If the panel starts inactive this builds the buttons and opens it; if it starts
            // active, it is closed.
            OpenCloseDebug();
        }

        // #########################################
        // ########################################
        // #######################################

       
        public void OpenCloseDebug()
        {

            // The buttons are rebuilt each time the panel opens; the old ones are destroyed first,
            // which Unity completes at the end of the frame.
            if (!DebugPanel.gameObject.activeSelf)
            {
                // Clear config buttons

                foreach (Transform each in ConfigButtonPanel.transform)
                {
                    Destroy(each.gameObject);
                }


                // Relative project path, found only when the working directory contains it;
                // otherwise configFilePaths keeps its earlier value.
                if (Directory.Exists("Assets/Resources/Emulator/DirectorConfigs/"))
                    configFilePaths = Directory.GetFiles("Assets/Resources/Emulator/DirectorConfigs/");

                foreach (ActionConfigAsset item in AllConfigs)
                {
                    Button button = Instantiate(ConfigButtonPrefab, ConfigButtonPanel);
                    button.name = item.Name;

                    string label = item.Name;
                    label = label.Replace("_", " ");

                    button.GetComponentInChildren<TextMeshProUGUI>().text = label;

                    // The listener captures this copy and reloads the asset by its Name from
                    // Resources, so the load succeeds only when Name matches the asset's file name
                    // in that folder.
                    ActionConfigAsset config = item;

                    button.onClick.AddListener(() =>
                    {
                        StopAllActionAndReset();
                        RestoreConfig((Resources.Load("Emulator/DirectorConfigs/" + config.Name)) as ActionConfigAsset);
                    });
                }

                // Labels show the current toggle values when the panel opens.
                SuccessButtonText.text = "GOAL " + ActionSuccessful;
                KeepButtonText.text = "DKP " + DefenceKeepsPossession;


                DebugPanel.gameObject.SetActive(true);

            }
            else
            {
                DebugPanel.gameObject.SetActive(false);
            }
        }


        public void SetSuccess()
        {
            // Flips the flag TestCurrent passes to Run and refreshes its label.
            ActionSuccessful = !ActionSuccessful;
            SuccessButtonText.text = "GOAL " + ActionSuccessful;
        }

        public void SetPossession()
        {
            // Same for the defence-keeps-possession flag.
            DefenceKeepsPossession = !DefenceKeepsPossession;
            KeepButtonText.text = "DKP " + DefenceKeepsPossession;
        }


        // #########################################
        // ########################################
        // #######################################

        public override void OnEmulatorCompleted(EmulatorResult result)
        {
            // Only logs the result; nothing else reacts to completion in this variant.
            Delogger.Log(this, "OnEmulatorCompleted " + result);
        }

        public override void OnBallInNet(EmulatorResult result)
        {
            Delogger.Log("OnBallInNet", result);
        }
    }
}
