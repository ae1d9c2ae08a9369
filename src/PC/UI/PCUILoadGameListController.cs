/*
 * Lists the save files in the save folder, newest first, as buttons that load each save by name.
 * It also hands the newest save's name to the main menu controller for Continue, all once in
 * Awake.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using VM;
using Zenject;

namespace PC.UI
{
    /// <summary>
    /// The Load game list: a button per save, newest first, that loads it; the newest is Continue's.
    /// </summary>
    public class PCUILoadGameListController : MonoBehaviour
    {
        [SerializeField] private PCUIMainMenuController MainMenuController;
        [SerializeField] private PCUIBasicButton SaveButtonPrefab;
        [SerializeField] private Transform SaveButtonsContainer;
        [Inject] private VMSaveLoadSettings SaveLoadSettings;

        private void Awake()
        {
            // CreateDirectory also returns a folder that already exists, so a first run without
            // the folder gives an empty list and a null LatestSaveId.
            var folder = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, SaveLoadSettings.SaveFolder));
            string[] saves = folder.GetFiles("*" + SaveLoadSettings.FileExtension).OrderByDescending(f => f.LastWriteTimeUtc).Select(f => Path.GetFileNameWithoutExtension(f.Name)).ToArray();
            MainMenuController.LatestSaveId = saves.FirstOrDefault();
            foreach (string save in saves)
            {
                PCUIBasicButton button = Instantiate(SaveButtonPrefab, SaveButtonsContainer);
                button.SetText(save);
                button.Button.onClick.AddListener(() => MainMenuController.MainMenuWindowController.OnLoadGameButtonClick(save));
            }
        }
    }
}
