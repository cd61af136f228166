/*
 * Keeps the player's diamonds, score, best score, ad and audio flags, bought and worn templates,
 * and the current game screen in one MonoBehaviour that survives scene loads and is reached
 * through Instance. Awake, or the Instance getter when no manager exists, runs Init, which resets
 * per-session values and reads saved ones from PlayerPrefs through the property setters. Most
 * setters and purchase methods raise a matching event after changing state. SaveToPlayerPrefs
 * writes the same keys back, and ChangeGameProcess keeps a stack of screens that
 * BackProcessFromStack unwinds.
 */
using System;
using UnityEngine.Analytics;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.CrashLog;
using System.Text;
using System.Collections;

namespace net.priririx.llama {
    /// <summary>
    /// Единый менеджер ресурсов.
    /// </summary>
    public class GameResourcesManager : MonoBehaviour {


        //События
        public delegate void _ChangeIntDelegate(int value);

        /// <summary>
        /// Signature for OnChangeGameProcess, which receives the process just entered.
        /// </summary>
        public delegate void _ChangeGameProcess(GameProcess process);

        public delegate void _ChangeBoolDelegate(bool value);

        public event _ChangeIntDelegate OnChangeBestScore;

        public event _ChangeIntDelegate OnChangeScore;

        public event _ChangeIntDelegate OnChangeDiamond;

        public event _ChangeIntDelegate OnBuyPlayerTemplate;

        public event _ChangeIntDelegate OnChangeCurrentTemplate;

        public event _ChangeBoolDelegate OnNoAdsChangeState;

        public event _ChangeGameProcess OnChangeGameProcess;

        public event _ChangeBoolDelegate OnChangeSoundState;

        public event _ChangeBoolDelegate OnChangeMusicState;

        //Коды хранилищ
        public const string DIAMOND = "DIAMOND";

        public const string SCORE = "SCORE";

        public const string BEST_SCORE = "BEST_SCORE";

        public const string NO_ADS = "NO_ADS";

        /// <summary>
        /// Holds the bought template indices joined by commas, for example "0,2,5".
        /// </summary>
        public const string OPEN_TEMPLATES = "OPEN_TEMPLATES";

        public const string ID_CURR_TEMPLATE = "ID_CURR_TEMPLATE";

        /// <summary>
        /// Both audio flags are stored as 1 for on and 0 for off, and a missing key loads as on.
        /// </summary>
        public const string MUSIC_ON = "MUSIC_ON";

        public const string SOUND_ON = "SOUND_ON";

        //Состояние партии
        public GameProcess Process {
            get { return this.gameProcess; }
        }

        /// <summary>
        /// The process that was current before the last Menu, GameOver, VkPanel, VkRateTable,
        /// VkFriends or Shop change; Active and Loading leave it untouched.
        /// </summary>
        public GameProcess LastGameProcess { get; private set; }

        private GameProcess gameProcess = GameProcess.Menu;

        /// <summary>
        /// Process to return to after Loading; BackProcessLoader re-enters it, and it stays Menu
        /// until Loading is first entered.
        /// </summary>
        private GameProcess prevLoadingGameProcess = GameProcess.Menu;

        /// <summary>
        /// Screen history created in Init; once Menu is entered it sits at the bottom, and
        /// BackProcessFromStack drops the top entry to reach the one below.
        /// </summary>
        private Stack<GameProcess> processStack;



        //Данные о ресурсах игрока
        //---Костомизация---
        [SerializeField]
        private PlayerTemplate[] playerTemplates;


        /// <summary>
        /// BuyPlayerTemplateForDiamond reads this field directly but spends through the Diamond
        /// property so OnChangeDiamond fires.
        /// </summary>
        private int diamond;

        private int score;

        private int bestScore;

        private bool isNoAds;


        //--Кастомизация игрока--
        private int currentPlayerTemplateIndex;




        //---Настройки---
        private bool isSoundEnable;

        private bool isMusicEnable;

        #region Getter/Setter
        public int Diamond {
            get { return this.diamond; }
            set {
                this.diamond = value;
                if( null != OnChangeDiamond ) {
                    OnChangeDiamond( this.diamond );
                }
            }
        }

        public int BestScore {
            get { return this.bestScore; }
            set {
                // Only raises the record: with best 50, setting 40 keeps 50 and fires nothing,
                // while setting 70 stores 70 and notifies.
                if( value > this.bestScore ) {
                    this.bestScore = value;
                    if( null != OnChangeBestScore ) {
                        OnChangeBestScore( this.bestScore );
                    }
                }
            }
        }

        public int Score {
            get { return this.score; }
            set {
                this.score = value;
                if( null != OnChangeScore ) {
                    OnChangeScore( score );
                }
            }
        }

        public bool IsNoAds {
            get { return this.isNoAds; }
            set {
                this.isNoAds = value;
                if( null != OnNoAdsChangeState ) {
                    OnNoAdsChangeState( this.isNoAds );
                }
            }
        }

        public int CurrentPlayerTemplateIndex {
            get { return this.currentPlayerTemplateIndex; }
        }

        public PlayerTemplate CurrentPlayerTemplate {
            // Uses the stored index unchecked, so a saved index at or beyond the array length
            // throws IndexOutOfRangeException.
            get { return this.playerTemplates[currentPlayerTemplateIndex]; }
        }

        public PlayerTemplate[] PlayerTemplates {
            get { return this.playerTemplates; }
        }

        public bool IsSoundEnable {
            get { return this.isSoundEnable; }
            set {
                this.isSoundEnable = value;
                if( null != OnChangeSoundState ) {
                    OnChangeSoundState( this.isSoundEnable );
                }
            }
        }

        public bool IsMusicEnable {
            get { return this.isMusicEnable; }
            set {
                this.isMusicEnable = value;
                if( null != OnChangeMusicState ) {
                    OnChangeMusicState( this.isMusicEnable );
                }
            }
        }


        #endregion


        //Доп переменные для функционала игры.
        //---Продолжить игру---
        public int CountForRepeatGame { get; set; }

        /// <summary>
        /// Starts at 10 from Init and doubles with each IterateDiamondCostForContinueGame call.
        /// </summary>
        public int DiamondCostForContinueGame { get; set; }


        public void IterateDiamondCostForContinueGame() {
            // From 10 this gives 20, 40, 80, 160, 320, 640, then 1280, which the cap turns into
            // 1000; later calls give 2000, capped back to 1000.
            this.DiamondCostForContinueGame *= 2;
            if( this.DiamondCostForContinueGame > 1000 ) {
                this.DiamondCostForContinueGame = 1000;
            }
        }

        public void ResetDiamondCostForContinueGame() {
            this.DiamondCostForContinueGame = 10;
        }

        #region ресурс ссылка

        private static GameResourcesManager instance;

        public static GameResourcesManager Instance {
            get {
                // если экземпляр не существует
                if( instance == null ) {
                    // Looks first for a manager already present in the loaded scenes before
                    // creating one.
                    instance = FindObjectOfType( typeof( GameResourcesManager ) ) as GameResourcesManager;
                    if( instance == null ) {
                        // No manager exists, so one is created on a new GameObject kept across
                        // scene loads.
                        GameObject resManagerGO = new GameObject( "_GameResourcesManager" );
                        DontDestroyOnLoad( resManagerGO );
                        instance = resManagerGO.AddComponent<GameResourcesManager>();
                        instance.Init();
                    }
                }
                return instance;
            }
        }

        #endregion

        private void Awake() {
            CrashReporting.Init( "YOUR_CRASH_REPORTING_PROJECT_ID", string.Empty, string.Empty );
            // Stores this object so Instance returns it without searching.
            instance = this;
            //Сохраняем менеджер при смене сцен
            DontDestroyOnLoad( gameObject );
            Init();
        }

        private void Init() {
            score = 0;
            ResetDiamondCostForContinueGame();
            CountForRepeatGame = 0;
            // The stack must exist before ChangeGameProcess runs, since its Menu, GameOver,
            // VkPanel, VkRateTable, VkFriends and Shop cases use it.
            processStack = new Stack<GameProcess>();
            LoadFromPlayerPrefs();
        }

        public static bool IsNull {
            get { return instance == null; }
        }

        public void SaveOpenPlayerTemplates(List<int> openList){
            // Starts at 1, so template 0 keeps its IsBuy flag; every other template is cleared and
            // then set again only if listed.
            for( int i = 1; i < playerTemplates.Length; i++ ) {
                playerTemplates[i].IsBuy = false;
            }

            for( int i = 0; i < openList.Count; i++ ) {
                // Each entry must be a valid array index; a duplicate only sets the same flag
                // twice.
                playerTemplates[openList[i]].IsBuy = true;                
            }
        }

        public List<int> GetOpenPlayerTemplates(){
            List<int> resultList = new List<int>();

            // Indices come out in ascending order, matching the list SaveToPlayerPrefs builds.
            for( int i = 0; i < playerTemplates.Length; i++ ) {
                if( playerTemplates[i].IsBuy )
                    resultList.Add( i );
            }

            return resultList;
        }

        public PlayerTemplate GetPlayerTemplateByIndex(int index)
        {
            return playerTemplates[index];
        }

        public bool BuyPlayerTemplate(int id)
        {
            // Marks the template bought without charging diamonds, notifies listeners, then logs a
            // buyCh analytics event with the template name; the result is always true.
            playerTemplates[id].IsBuy = true;
            if (null != OnBuyPlayerTemplate) {
                OnBuyPlayerTemplate(id);
            }

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("name", playerTemplates[id].Name);

            Analytics.CustomEvent( "buyCh", parameters );

            return true;
        }

        public bool BuyPlayerTemplate( string codeId ) {            
            // Linear search by CodeId: only the first match is bought, and false means no template
            // has that code; the static string.Equals treats two nulls as equal.
            for( int i = 0; i < playerTemplates.Length; i++ ) {
                if( string.Equals(codeId,playerTemplates[i].CodeId)){
                    playerTemplates[i].IsBuy = true;
                    if( null != OnBuyPlayerTemplate ) {
                        OnBuyPlayerTemplate( i );
                    }

                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    parameters.Add( "name", playerTemplates[i].Name );

                    Analytics.CustomEvent( "buyCh", parameters );

                    return true;
                }
            }
            return false;
        }



        public bool BuyPlayerTemplateForDiamond(int id, int diamondCost) {
            // With 50 diamonds, cost 30 leaves 20 and returns true, while cost 60 returns false
            // and changes nothing; OnChangeDiamond fires before OnBuyPlayerTemplate, and no
            // analytics event is sent.
            if (diamond >= diamondCost) {
                playerTemplates[id].IsBuy = true;
                Diamond -= diamondCost;
                if (null != OnBuyPlayerTemplate)
                {
                    OnBuyPlayerTemplate(id);
                }
                return true;
            }
            return false;
        }

        public void SetCurrentPlayerTemplate(int id)
        {
            if (currentPlayerTemplateIndex != id)
            {
                if (null != OnChangeCurrentTemplate)
                {
                    // Listeners get the index being left, because the event fires before the field
                    // is updated; passing the current id raises nothing.
                    OnChangeCurrentTemplate(currentPlayerTemplateIndex);
                }
            }
            currentPlayerTemplateIndex = id;
        }

        /// <summary>
        /// Сохранить в PlayerPref.
        /// </summary>
        public void SaveToPlayerPrefs()
        {
            //--Лучший счет---
            PlayerPrefs.SetInt(BEST_SCORE, bestScore);
            //--Алмазы---
            PlayerPrefs.SetInt(DIAMOND, diamond);
            //--Реклама---
            PlayerPrefs.SetInt(NO_ADS, (IsNoAds ? 1 : 0));

            //---Звуки
            PlayerPrefs.SetInt(SOUND_ON, (IsSoundEnable ? 1 : 0));
            PlayerPrefs.SetInt(MUSIC_ON, (IsMusicEnable ? 1 : 0));

            List<int> openList = new List<int>();
            for( int i = 0; i < playerTemplates.Length; i++ ) {
                if(playerTemplates[i].IsBuy)
                    openList.Add( i );
            }

            StringBuilder sb = new StringBuilder();

            // Joins indices with no trailing comma, so bought 0, 2 and 5 gives "0,2,5" and none
            // bought gives an empty string.
            for( int i = 0; i < openList.Count; i++ ) {
                sb.Append( openList[i].ToString() );
                if( i < openList.Count - 1 )
                    sb.Append( "," );
            }

            PlayerPrefs.SetString( OPEN_TEMPLATES, sb.ToString() );

            //---Костюм на который одел игрок
            PlayerPrefs.SetInt(ID_CURR_TEMPLATE, currentPlayerTemplateIndex);
        }

        public void LoadFromPlayerPrefs() {
            //--Лучший счет---
            BestScore = PlayerPrefs.GetInt(BEST_SCORE, 0);
            //--Алмазы---
            Diamond = PlayerPrefs.GetInt(DIAMOND, 0);
            //--Реклама---
            int noAdsValue = PlayerPrefs.GetInt(NO_ADS, 0);
            // Only exactly 1 counts as no-ads; any other stored number loads as false.
            IsNoAds = noAdsValue == 1;


            //---Звуки
            IsSoundEnable = PlayerPrefs.GetInt(SOUND_ON, 1) == 1;
            IsMusicEnable = PlayerPrefs.GetInt(MUSIC_ON, 1) == 1;

            //---Костюм на который одел игрок
            currentPlayerTemplateIndex = PlayerPrefs.GetInt(ID_CURR_TEMPLATE, 0);
            // The default "0" leaves a fresh install owning template 0.
            string strPlayerIds = PlayerPrefs.GetString( OPEN_TEMPLATES, "0" );

            List<int> openList = new List<int>();

            // Split keeps empty pieces, so an empty saved string gives one empty piece, which the
            // check below skips; any non-numeric piece makes Convert.ToInt32 throw
            // FormatException.
            string[] playerStrings = strPlayerIds.Split( ',' );

            for( int i = 0; i < playerStrings.Length; i++ ) {
                if( !playerStrings[i].Equals( string.Empty ) ) {
                    openList.Add( Convert.ToInt32( playerStrings[i] ) );
                }
            }

            // SaveOpenPlayerTemplates clears templates 1 and up before marking the listed ones
            // bought.
            SaveOpenPlayerTemplates( openList );

        }



        /// <summary>
        /// Перейти к состоянию.
        /// </summary>
        /// <param name="process"></param>
        public void ChangeGameProcess( GameProcess process ) {
            // Menu resets the stack to just Menu; GameOver, VkRateTable, VkFriends and Shop push
            // themselves; Active and Loading leave the stack and LastGameProcess alone.
            switch(process){
                case GameProcess.Menu:
                processStack.Clear();
                processStack.Push(process);
                LastGameProcess = gameProcess;
                break;
                case GameProcess.Active:
                break;
                case GameProcess.Loading:
                if(gameProcess != GameProcess.Loading){
                    // Repeated Loading calls keep the first pre-Loading process, so
                    // BackProcessLoader never returns to Loading itself.
                    prevLoadingGameProcess = gameProcess;
                }
                break;
                case GameProcess.GameOver:
                processStack.Push(process);
                LastGameProcess = gameProcess;
                break;
                case GameProcess.VkPanel:
                // Peek needs a non-empty stack, so a pushing state such as Menu must come first; a
                // VkPanel already on top is not pushed twice.
                if(processStack.Peek() != GameProcess.VkPanel){
                    processStack.Push(process);
                }                
                LastGameProcess = gameProcess;
                break;
                case GameProcess.VkRateTable:
                processStack.Push(process);
                LastGameProcess = gameProcess;
                break;
                case GameProcess.VkFriends:
                processStack.Push(process);
                LastGameProcess = gameProcess;
                break;
                case GameProcess.Shop:
                processStack.Push(process);
                LastGameProcess = gameProcess;
                break;
                default:
                break;
            }
            // The current process and the event are updated for every value, including one equal
            // to the current process.
            gameProcess = process;

            if( null != OnChangeGameProcess ) {
                OnChangeGameProcess( gameProcess );
            }
        }

        //---Обработка кнопки назад---
        public void BackProcessLoader() {
            ChangeGameProcess( prevLoadingGameProcess );
        }

        public void BackProcessFromStack(){
            // Needs at least two entries. Both the top and the entry below are popped because
            // ChangeGameProcess pushes the restored process again: Menu, GameOver, Shop loses Shop
            // and GameOver, then re-pushing GameOver leaves Menu, GameOver.
            if(processStack.Count > 1){
                processStack.Pop();
                GameProcess process = processStack.Pop();
                ChangeGameProcess(process);
            }
        }
    }

}
