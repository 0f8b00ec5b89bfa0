/*
 * Holds the signed-in player's profile in a MonoBehaviour that survives scene loads, with a static
 * Instance set by the first Awake. Awake also allocates the buy and use booster flag arrays. It
 * then loads the selected table and sleeve from ObscuredPrefs, writing -1 defaults on the first
 * run. UpdateData copies a server MyActorProperties into the fields, rebuilds the bought-booster
 * flags, sets the selected items and calls SaveData. SaveData writes name, gem, level, win, exp
 * and total match to PlayerPrefs. The selected table and sleeve setters save themselves to
 * ObscuredPrefs on every assignment.
 */
using System.Collections.Generic;
using LansaRen.Utility;
using Cangkulan.Controller;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

namespace LansaRen.Cangkulan.Model
{
    public class MyData : MonoBehaviour
    {
        /// <summary>
        /// Length of both booster flag arrays. Valid booster indexes are 0 to 3.
        /// </summary>
        public const int BoosterNumber = 4;

        /// <summary>
        /// Stored for the selected table and sleeve when no saved choice exists yet.
        /// </summary>
        public const int DefaultIndexItem = -1;
        
        [SerializeField]
        private ObscuredString _sessionId;

        [SerializeField]
        private int _loginType;

        [SerializeField]
        private string _name;

        [SerializeField]
        private int _gem;

        [SerializeField]
        private int _level;

        [SerializeField]
        private int _win;

        [SerializeField]
        private int _totalMatch;

        [SerializeField]
        private int _exp;

        [SerializeField]
        private float _winRate;

        // default false
        [SerializeField]
        private bool _hasLogin;

        [SerializeField]
        private string _sessionKeyGuestMode;

        [SerializeField]
        private Texture2D _profilePicture;

        [SerializeField]
        private ObscuredInt _selectedTable;

        [SerializeField]
        private ObscuredInt _selectedSleeve;

        [SerializeField]
        private bool[] _buyBoosterStatus;
        
        [SerializeField]
        private bool[] _useBoosterStatus;

        private static MyData _instance;


        private List<int> listOwnedBackground = new List<int>();

        private List<int> listOwnedSleeve = new List<int>();

        public ObscuredString SessionId
        {
            get { return _sessionId; }
            set { _sessionId = value; }
        }

        public int LoginType
        {
            get { return _loginType; }
            set { _loginType = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Negative values are clamped to 0 here. UpdateData writes _gem directly and so bypasses
        /// this clamp.
        /// </summary>
        public int Gem
        {
            get { return _gem; }
            set
            {
                if (value < 0)
                {
                    _gem = 0;
                }
                else
                {
                    _gem = value;
                }
            }
        }

        public int Level
        {
            get { return _level; }
            set { _level = value; }
        }

        public int Win
        {
            get { return _win; }
            set { _win = value; }
        }

        public int TotalMatch
        {
            get { return _totalMatch; }
            set { _totalMatch = value; }
        }

        public int Exp
        {
            get { return _exp; }
            set { _exp = value; }
        }

        /// <summary>
        /// Sums 9n + 30 + 20 / n with integer division for n from 1 to Level. Level 1 gives 59, and
        /// Level 2 gives 59 + 58 = 117. Level 3 adds 27 + 30 + 6 = 63, for 180. Level 0 or below
        /// gives 0.
        /// </summary>
        public int MaxExp
        {
            get
            {
                int result = 0;

                for (int i = 0; i < _level; i++)
                {
                    result += (9 * (i + 1)) + 30 + (20 / (i + 1));
                }

                return result;
            }
        }

        /// <summary>
        /// The getter does not read _winRate; it returns a percentage from _win and _totalMatch.
        /// For example, 3 wins in 12 matches gives 25. Zero matches returns 0 instead of dividing
        /// by zero.
        /// </summary>
        public float WinRate
        {
            get
            {
                if (_totalMatch == 0)
                {
                    return 0f;
                }

                return (((float)_win) / ((float)_totalMatch)) * 100f;
            }
            set { _winRate = value; }
        }

        public bool HasLogin
        {
            get { return _hasLogin; }
            set { _hasLogin = value; }
        }

        public string SessionKeyGuestMode
        {
            get { return _sessionKeyGuestMode; }
            set { _sessionKeyGuestMode = value; }
        }

        public Texture2D ProfilePicture
        {
            get { return _profilePicture; }
            set { _profilePicture = value; }
        }

        /// <summary>
        /// Each assignment writes to ObscuredPrefs and saves immediately, so UpdateData's two item
        /// assignments cause two saves.
        /// </summary>
        public ObscuredInt SelectedTable
        {
            get { return _selectedTable; }
            set
            {
                Debug.Log("set select table " + value);
                _selectedTable = value;
                ObscuredPrefs.SetInt(LocalDataManager.PlayerSelectedTableKey, _selectedTable);
                ObscuredPrefs.Save();
            }
        }

        public ObscuredInt SelectedSleeve
        {
            get { return _selectedSleeve; }
            set
            {
                Debug.Log("set select sleeve " + value);
                _selectedSleeve = value;
                ObscuredPrefs.SetInt(LocalDataManager.PlayerSelectedSleeveKey, _selectedSleeve);
                ObscuredPrefs.Save();
            }
        }

        /// <summary>
        /// Null until the first MyData runs Awake. Later MyData objects leave it pointing at the
        /// first one.
        /// </summary>
        public static MyData Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Returns the array itself, so callers can change flags in place. It is null before Awake
        /// runs.
        /// </summary>
        public bool[] BuyBoosterStatus
        {
            get { return _buyBoosterStatus; }
        }

        public bool[] UseBoosterStatus
        {
            get { return _useBoosterStatus; }
        }

        private void Awake()
        {
            // Keeps the whole GameObject, and so this data, alive across scene loads.
            DontDestroyOnLoad(this);

            if (_instance == null)
            {
                _instance = this;
            }

            _buyBoosterStatus = new bool[BoosterNumber];
            _useBoosterStatus = new bool[BoosterNumber];

            // Only the table key is tested. Both keys are written together on the first run, so
            // both start at -1.
            if (!ObscuredPrefs.HasKey(LocalDataManager.PlayerSelectedTableKey))
            {
                _selectedSleeve = DefaultIndexItem;
                _selectedTable = DefaultIndexItem;

                ObscuredPrefs.SetInt(LocalDataManager.PlayerSelectedTableKey, _selectedTable);
                ObscuredPrefs.SetInt(LocalDataManager.PlayerSelectedSleeveKey, _selectedSleeve);
                ObscuredPrefs.Save();
            }
            else
            {
                _selectedSleeve = ObscuredPrefs.GetInt(LocalDataManager.PlayerSelectedSleeveKey);
                _selectedTable = ObscuredPrefs.GetInt(LocalDataManager.PlayerSelectedTableKey);
            }
        }

        /// <summary>
        /// boosterIndex must be 0 to BoosterNumber - 1; any other value throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void SetBuyBoosterStatus(int boosterIndex, bool status)
        {
            _buyBoosterStatus[boosterIndex] = status;
        }
        
        /// <summary>
        /// Toggles one booster and clears the rest, so at most one flag is true. Calling with 2
        /// when nothing is set turns index 2 on, and calling with 2 again clears every flag. An
        /// index outside 0 to 3 clears all flags.
        /// </summary>
        public void SetUseBoosterStatus(int boosterIndex)
        {
            for (int i = 0; i < BoosterNumber; i++)
            {
                if(i == boosterIndex && !_useBoosterStatus[i])
                {
                    _useBoosterStatus[i] = true;
                }
                else
                {
                    _useBoosterStatus[i] = false;
                }
            }
        }

        public void ResetUseBoosterStatus()
        {
            for (int i = 0; i < BoosterNumber; i++)
            {
                _useBoosterStatus[i] = false;
            }
        }

        public void UpdateData(MyActorProperties myData)
        {
            Debug.Log("save new data");
            _name = myData.ActorName;
            _gem = myData.Gems;
            _level = myData.Level;
            _win = myData.WinCount;
            _exp = myData.Exp;
            _totalMatch = myData.TotalMatch;
            Debug.Log("total match "+ _totalMatch);
            // BoosterCard must not be null; its count bounds the inner search.
            int boosterAmount = myData.BoosterCard.Count;
            string myBooster = string.Empty;

            for (int i = 0; i < BoosterNumber; i++)
            {
                _buyBoosterStatus[i] = false;
                for (int j = 0; j < boosterAmount; j++)
                {
                    // Effect values are shifted down by one to match booster indexes, so an effect
                    // with value 1 marks index 0. Duplicate cards change nothing, because the
                    // search stops at the first match.
                    if ((int)myData.BoosterCard[j].Effect - 1 == i)
                    {
                        _buyBoosterStatus[i] = true;
                        break;
                    }
                }

                // The cast to Booster is only used to label the log line.
                myBooster += (Booster)i + " : " + _buyBoosterStatus[i] + ", ";
            }
            Debug.Log("my booster status " + myBooster);

            // These go through the property setters, so both choices are also written to
            // ObscuredPrefs.
            SelectedSleeve = myData.GetItemID(ItemType.CardSleeve);
            SelectedTable = myData.GetItemID(ItemType.TableBackground);

            SaveData();
        }

        /// <summary>
        /// Uses plain PlayerPrefs, unlike the selected items. Login type, session data, win rate
        /// and picture are not written here.
        /// </summary>
        public void SaveData()
        {
            PlayerPrefs.SetString(LocalDataManager.PlayerNameKey, _name);
            PlayerPrefs.SetInt(LocalDataManager.PlayerGemKey, _gem);
            PlayerPrefs.SetInt(LocalDataManager.PlayerLevelKey, _level);
            PlayerPrefs.SetInt(LocalDataManager.PlayerWinKey, _win);
            PlayerPrefs.SetInt(LocalDataManager.PlayerExpKey, _exp);
            PlayerPrefs.SetInt(LocalDataManager.PlayerTotalMatchKey, _totalMatch);
            PlayerPrefs.Save();
        }
    }
}
