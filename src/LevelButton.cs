/*
 * Drives one level button on the world map. Start wires it to the main camera and reads its level
 * and world numbers from object names. The map turns it on or off with SetButtonActive and
 * SetButtonInactive and fills its stars with AddStars. A click on an active button builds that
 * level's dungeon, readies its enemies and chests, and records the choice in analytics and
 * PlayerPrefs.
 */
using UnityEngine;

public class LevelButton : MonoBehaviour {
        private GameObject target;
        private string levelName;
        private string worldName;
        private int levelNumber;
        private int worldNumber;
        /// <summary>
        /// False until SetButtonActive runs, so a fresh button ignores clicks.
        /// </summary>
        private bool m_active;
        public GameObject label;
        public GameObject starsGrid;
        public GameObject starsGridBlack;
        public GameObject background_unlocked;
        public GameObject icon_lock;
        
        private void Start() {
                target = GameObject.FindGameObjectWithTag("MainCamera");
                // The camera becomes the receiver of the message the button sends on click;
                // SetButtonActive and SetButtonInactive pick which function that is.
                transform.GetComponent<UIButtonMessage>().target = target;
                transform.GetComponent<UIButton>().isEnabled = true;
                setLevelNumber();
                setWorldNumber();
        }
        
        private void Update() {
        }
        
        private void setLevelNumber() {
                // The level is the second character of the object's name, one digit: a button
                // named L3 gives levelNumber 3. int.Parse throws when that character is not a
                // digit.
                levelName = name.Substring(1, 1);
                levelNumber = int.Parse(levelName);
        }
        
        private void setWorldNumber() {
                // The world digit is read the same way from the name three parents up, so the
                // button has to stay at that depth under its world object.
                worldName = transform.parent.parent.parent.name.Substring(1, 1);
                worldNumber = int.Parse(worldName);
        }
        
        private void OnClick() {
                if (m_active) {
                        GameObject dungeon = GameObject.Find("Dungeon");
                        // Names are 1-based and the dungeon indexes 0-based: level 3 of world 2
                        // sets dungeon index 2 and world index 1.
                        dungeon.GetComponent<DungeonManager>().setIndexOfDungeon(levelNumber - 1);
                        dungeon.GetComponent<DungeonManager>().setIndexOfWorld(worldNumber - 1);
                        dungeon.GetComponent<csRuntimeGenerator>().GenerateRuntimeDungeon();
                        // Enemy prefabs and chests are set only after the dungeon is generated;
                        // RequireReceiver makes Unity log an error when nothing on the camera
                        // handles the message.
                        target.SendMessage("DungeonSetEnemiesPrefabs", SendMessageOptions.RequireReceiver);
                        dungeon.GetComponent<DungeonManager>().SetChests();
                        // The key uses the 0-based indexes, e.g. world 1 level 2, and the same key
                        // is saved as the last loaded level.
                        string levelKey = "world " + (worldNumber - 1) + " level " + (levelNumber - 1);
                        EasyAnalytics.Instance.sendEventWith(Constants.ANALYTICS_CAT_LEVEL, Constants.ANALYTICS_ACT_LEVEL_CHOSEN, levelKey, 1L, true);
                        PlayerPrefs.SetString("lastloadedlevel", levelKey);
                }
        }
        
        public void SetButtonInactive() {
                NGUITools.SetActive(label, false);
                NGUITools.SetActive(background_unlocked, false);
                NGUITools.SetActive(starsGrid, false);
                NGUITools.SetActive(starsGridBlack, false);
                NGUITools.SetActive(icon_lock, true);
                // With no function name the button message has nothing to call on the camera,
                // while the active state below sends ShowStore.
                transform.GetComponent<UIButtonMessage>().functionName = string.Empty;
                m_active = false;
        }
        
        public void SetButtonActive() {
                NGUITools.SetActive(label, true);
                NGUITools.SetActive(background_unlocked, true);
                NGUITools.SetActive(starsGrid, true);
                NGUITools.SetActive(starsGridBlack, true);
                NGUITools.SetActive(icon_lock, false);
                transform.GetComponent<UIButtonMessage>().functionName = "ShowStore";
                m_active = true;
        }
        
        /// <summary>
        /// Shows the first numberOfStars of 01Star, 02Star and 03Star and hides the rest; a count
        /// outside 0 to 3 leaves them as they were.
        /// </summary>
        public void AddStars(int numberOfStars) {
                if (numberOfStars == 0) {
                        starsGrid.transform.Find("01Star").GetComponent<UISprite>().alpha = 0f;
                        starsGrid.transform.Find("02Star").GetComponent<UISprite>().alpha = 0f;
                        starsGrid.transform.Find("03Star").GetComponent<UISprite>().alpha = 0f;
                }
                if (numberOfStars == 1) {
                        starsGrid.transform.Find("01Star").GetComponent<UISprite>().alpha = 100f;
                        starsGrid.transform.Find("02Star").GetComponent<UISprite>().alpha = 0f;
                        starsGrid.transform.Find("03Star").GetComponent<UISprite>().alpha = 0f;
                }
                if (numberOfStars == 2) {
                        starsGrid.transform.Find("01Star").GetComponent<UISprite>().alpha = 100f;
                        starsGrid.transform.Find("02Star").GetComponent<UISprite>().alpha = 100f;
                        starsGrid.transform.Find("03Star").GetComponent<UISprite>().alpha = 0f;
                }
                if (numberOfStars == 3) {
                        starsGrid.transform.Find("01Star").GetComponent<UISprite>().alpha = 100f;
                        starsGrid.transform.Find("02Star").GetComponent<UISprite>().alpha = 100f;
                        starsGrid.transform.Find("03Star").GetComponent<UISprite>().alpha = 100f;
                }
        }
}
