/*
 * AppModel is a lazily created singleton that owns every game subsystem and carries the save state
 * across levels. AppInit is a coroutine that builds the subsystems, then loads content plists one
 * step per frame while advancing the loader's progress. Near its end it reads the save file and
 * runs post-load setup. Serialize and Deserialize map each subsystem to one key of a single plist
 * save file. StartSession and EndSession add wall-clock play time to IngameTime. The subsystem
 * fields stay null until AppInit has run, so AppInit must come before parsing, saving or loading.
 */
using UnityEngine;
using System;
using System.IO;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using Fashion;

/// <summary>
/// AppModel go through the constructor at the first time and application start.
/// It creates all inner systems and initializes them.
/// The model hold the saved state that it takes and uses it.  
/// Model singleton is a shared object instance.
/// Because it exists long, they are used to store inter-level saved state  
/// </summary>
public class AppModel
{
		// global app model instance
		static AppModel instance;
	
		// archive management system
		private ArchiveManager _archiveManager = null;		

		// audio control 
		private AudioManager _audioManager = null;		
	
		// the boutique
		private Boutique _boutique = null;
	
		// client requests sub system 
		private ClientRequestSystem _clientRequestSystem = null;
		
		// tips system
		private TipSystemModel _tipSystemModel = null;
	
		// clients 
		private ClientsManager _clientsManager = null;
	
		// clothes models sub system 
		private ClothesModelsManager _clothesModelManager = null;
	
		// currency packs
		private CurrencyPacksManager _currencyPacksManager = null;
	
		// clothes decoration manager 
		private ClothesDecorationsManager _clothesDecorationsManager = null;

		// dialogue system
		private DialogueManager _dialogue = null;
	
		// gameBalance values and settings
		private GameBalance _gameBalance = null;
	
		// the hint manager where hints are hold and are organized
		private HintManager _hintManager = null;
	
		// level up manager
		private LevelUpManager _levelUpManager = null;
	
		// clothes material maager
		private ClothesMaterialsManager _clothesMaterialsManager = null;
	
		// packages manager
		private PackagesManager _packagesManager = null;

		// player progress
		private PlayerProgress _playerProgress = null;
	
		// portfolio manager
		private PortfolioManager _portfolioManager = null;
	
		// production sub system
		private ProductionLevelsManager _productionLevelsManager = null;
	
		// traits manager, database of the traits,
		private TraitsManager _traitsManager = null;
	
		// tutorial system model
		private Tutorial.Model _tutorialModel = null;
	
		// bonus rewards
		private BonusRewardsManager _bonusRewardsManager = null;

		// goals manager
		private GoalsManager _goalsManager = null;
		
		// statistics
		private Statistics _statistics = null;

		/// <summary>
		/// Stays -1 until a save is read. Deserialize then sets it to the save's appVersion, or to
		/// 1002 when the save has no such key. AppInit compares it with 1003 to decide whether
		/// goals need Setup.
		/// </summary>
		private Int32 _saveAppVersion = -1;
		/// <summary>
		/// Written into every save. Deserialize replaces it with the saved value when one is
		/// present, so a later Serialize writes back the loaded format number instead of 1.
		/// </summary>
		private Int32 _formatVersion = 1;

		/// <summary>
		/// Sets only the version and the first-launch time, and every subsystem field stays null.
		/// When a save holds firstLaunchTime, Deserialize replaces the time set here.
		/// </summary>
		protected AppModel()
		{
		        AppVersion = 1400;
				FirstLaunchTime = DateTime.UtcNow;
		}
	
		/// <summary>
		/// Written to the save as appVersion. Deserialize reads the saved number into
		/// _saveAppVersion and leaves this property as it is.
		/// </summary>
		public Int32 AppVersion { get; protected set; }
		/// <summary>
		/// Taken from the save by Deserialize, then incremented once in each AppInit run.
		/// </summary>
		public Int32 SessionsCount { get; private set; }
		public DateTime FirstLaunchTime { get; private set; }
		/// <summary>
		/// Grows only through EndSession and is restored from the save as a TimeSpan string.
		/// </summary>
		public TimeSpan IngameTime { get; private set; }
		/// <summary>
		/// Stamped by StartSession. EndSession subtracts it from the current UTC time, so the two
		/// are meant to be called in pairs.
		/// </summary>
		private DateTime LastSessionTime { get; set; }
	
		/// <summary>
		/// Creates the instance on the first read and returns the same object afterwards; the
		/// creation has no locking.
		/// </summary>
		public static AppModel Instance {
		    get {
		        if (instance == null) {
		            instance = new AppModel ();
		        }
		        return instance;
		    }
		}
	
		/// <summary>
		/// Set only by the general catch branch in Deserialize and never reset to false.
		/// </summary>
		public Boolean SerializationError { get; private set; }		

		/// <summary>
		/// Each accessor returns the field directly, so it yields null until AppInit has created
		/// the subsystems.
		/// </summary>
		public HintManager HintManager {get{ return _hintManager;}}
		public ProductionLevelsManager ProductionLevelsManager {get{ return _productionLevelsManager;}}
		public PackagesManager FashionPackagesManager {get{ return _packagesManager;}}
		public ClientRequestSystem ClientRequestSystem {get{ return _clientRequestSystem;}}	
		public TipSystemModel TipSystemModel {get{ return _tipSystemModel;}}	
		public ClothesModelsManager ClothesModelManager {get{ return _clothesModelManager;}}	
		public ClientsManager ClientsManager {get{ return _clientsManager;}}			
		public CurrencyPacksManager CurrencyPacksManager {get{ return _currencyPacksManager;}}
		public TraitsManager TraitsManager {get { return _traitsManager;} }
		public ClothesDecorationsManager DecorationsManager {get { return _clothesDecorationsManager;} }
		public ClothesMaterialsManager MaterialsManager {get { return _clothesMaterialsManager;} }
		public PortfolioManager PortfolioManager {get{ return _portfolioManager;}}
		public ArchiveManager ArhiveManager {get{ return _archiveManager;}}
		public PlayerProgress PlayerProgress {get{ return _playerProgress;}}
		public GameBalance GameBalance {get{ return _gameBalance;}}
		public LevelUpManager LevelUpManager {get{ return _levelUpManager;}}	
		public Boutique Boutique {get{ return _boutique;}}
		public AudioManager AudioManager {get{ return _audioManager;}}
		public DialogueManager DialogueManager {get{ return _dialogue;}}
		public Tutorial.Model Tutorial {get{ return _tutorialModel;}}
		public BonusRewardsManager BonusRewardsManager {get{ return _bonusRewardsManager;}}
		public GoalsManager GoalsManager {get{ return _goalsManager;}}
		public Statistics Statistics {get{ return _statistics;}}

		/// <summary>
		/// Reads startup.plist from resources and hands each section to its subsystem, then reads
		/// clients.plist separately. A missing key or a section of the wrong shape throws, and the
		/// exception reaches the caller. The method therefore returns true or throws, and never
		/// returns false. AppInit must have created the subsystems first.
		/// </summary>
		public Boolean ParseStartUpPlist()
		{
				Dictionary<string, object> startUpPlistData = (Dictionary<string, object>)PlistCS.Plist.readPlistSource(DiskTools.LoadTextFileFromResources("startup.plist"));
	
				this._clientRequestSystem.ParseClientRequestsFrom(startUpPlistData[ "clientRequests"]);
				this._boutique.ParseBoutiqueFloorsFromPlist((List<object>)startUpPlistData[ "boutiqueFloors"]);
				this._levelUpManager.ParseLevelRewardFromPlist((List<object>)startUpPlistData[ "currencyRewards"]);
				this._productionLevelsManager.ParseProductionLevelsFromPlist((List<object>)startUpPlistData[ "productionLevels"]);
				// The filters section is a dictionary holding two lists: material filters and
				// decoration filters.
				Dictionary<String, object> filtersDictionary = (Dictionary<String, object>)startUpPlistData[ "filters"];
				this._clothesMaterialsManager.LoadMaterialFiltersFromPlist(
				(List<object>)filtersDictionary[ "materialFilters"]);
				this._clothesDecorationsManager.LoadDecorationFiltersFromPlist(
				(List<object>)filtersDictionary[ "decorationFilters"]);

				Dictionary<string, object> clientsDataPlistData = (Dictionary<string, object>)PlistCS.Plist.readPlistSource(DiskTools.LoadTextFileFromResources("clients.plist"));
				_clientsManager.ParseClientsFloorsFromPlist((List<object>)clientsDataPlistData["clients"]);
	
				// GameBalance gets the whole startup dictionary, not a single section.
				_gameBalance.ParseStartUpPlist(startUpPlistData);
	
				return true;
		}
	
		/// <summary>
		/// Each step runs in its own try/catch, so a file that fails is logged and loading goes on
		/// with that subsystem partly filled. After each step the coroutine adds 0.1 to
		/// loader.intervalProgress and yields one frame. Twelve steps add 1.2 in total.
		/// </summary>
		public IEnumerator AppInit (ILoader loader)
		{
				// helper functions
				DiskTools.Init ();
		         
		        // sub systems
		        _productionLevelsManager = new ProductionLevelsManager ();
		        _packagesManager = new PackagesManager ();				
		        _hintManager = new HintManager ();
		        _clothesModelManager = new ClothesModelsManager ();
		        _clientsManager = new ClientsManager ();
		        _currencyPacksManager = new CurrencyPacksManager ();
		        _traitsManager = new TraitsManager ();
		        _clothesDecorationsManager = new ClothesDecorationsManager ();
		        _clothesMaterialsManager = new ClothesMaterialsManager ();
		        _portfolioManager = new PortfolioManager ();
		        _archiveManager = new ArchiveManager ();
				_boutique = new Boutique ();
		        _gameBalance = new GameBalance ();
		        _levelUpManager = new LevelUpManager ();
				_playerProgress = new PlayerProgress ();
		        _clientRequestSystem = new ClientRequestSystem();
				_tipSystemModel = new TipSystemModel();
		        _audioManager = new AudioManager ();
		        _dialogue = new DialogueManager ();
		        _bonusRewardsManager = new BonusRewardsManager ();
		        _goalsManager = new GoalsManager ();
		        // Statistics alone receives this model; the other subsystems are constructed
		        // without arguments.
		        _statistics = new Statistics(this);

				// initialize traits manager
				try
				{
						this.TraitsManager.LoadTraitsFromPlist("content1.0traits.plist");
				}
				catch (Exception e) {
						Debug.LogException (e);
				}
				loader.intervalProgress += 0.1f;
				yield return null;

				try
				{
						MaterialsManager.LoadMaterialsFromPlist("content1.0materials.plist");
				}
				catch (Exception e) {
						Debug.LogException (e);
				}
				loader.intervalProgress += 0.1f;
				yield return null;

				try
				{
						ClothesModelManager.LoadDesignsOffsetsFromPlist("DesignOffsets.plist");
				}
				catch (Exception e) {
						Debug.LogException (e);
				}
				loader.intervalProgress += 0.1f;
				yield return null;

				try
				{
						ClothesModelManager.LoadDesignsFromPlist("content1.0designs", "groupsFolders.plist");
				}
				catch (Exception e) {
						Debug.LogException (e);
				}
				loader.intervalProgress += 0.1f;
				yield return null;

				try
				{
						DecorationsManager.LoadDecorationsFromPlist("content1.0decorations.plist");
				}
				catch (Exception e) {
						Debug.LogException (e);
				}
				loader.intervalProgress += 0.1f;
				yield return null;
				try
				{
						FashionPackagesManager.LoadPackagesFromPlist("content1.0packages.plist");
				}
				catch (Exception e) {
						Debug.LogException (e);
				}
				loader.intervalProgress += 0.1f;
				yield return null;

				try
				{
						// These three loads share one try block, so an exception in
						// ParseStartUpPlist also skips the hints and the dialogues.
						ParseStartUpPlist ();

						this._hintManager.ParseHintsFromPlist("helpScreens.plist");

						//load Dialogs
						this.DialogueManager.ParseDialoguesFromPlist("Dialogues/dialogue.plist");
				}
				catch (Exception e) {
						Debug.LogException (e);
				}
				loader.intervalProgress += 0.1f;
				yield return null;

				try
				{
						// Runs in the step after ParseStartUpPlist, which loads the clients from
						// clients.plist.
						this.DialogueManager.ParseClientsDialoguesFromPlist();
				}
				catch (Exception e) {
						Debug.LogException (e);
				}
				loader.intervalProgress += 0.1f;
				yield return null;
				try
				{
						this.TipSystemModel.ParseTipsFromPlist("Dialogues/dialogueAssistantTips.plist");
				}
				catch (Exception e) {
						Debug.LogException (e);
				}
				loader.intervalProgress += 0.1f;
				yield return null;

				try
				{
						this.CurrencyPacksManager.ParseCurrencyPacksFromPlist("content1.0currencyPacks.plist");
				}
				catch (Exception e) {
						Debug.LogException (e);
				}
				loader.intervalProgress += 0.1f;
				yield return null;

				try
				{
						// The tutorial model is created before Deserialize, which passes it to
						// DeserializeModel. If a goals parse throws, the rest of this block is
						// skipped: the save is not read, SessionsCount is not incremented, and
						// packages and clients are not updated.
						_tutorialModel = new Tutorial.Model ();
						GoalsManager.ParsePlistForGoals("Goals/shortTermGoals.plist", "Goals/randomShortTermGoals.plist", GoalTerm.ShortTerm);
						GoalsManager.ParsePlistForGoals("Goals/mediumTermGoals.plist", "Goals/randomMediumTermGoals.plist", GoalTerm.MediumTerm);
						GoalsManager.ParsePlistForGoals("Goals/longTermGoals.plist", "Goals/randomLongTermGoals.plist", GoalTerm.LongTerm);


						// Deserialize must run before the increment because it overwrites
						// SessionsCount from the save. A save that fails to load is logged and
						// counts as absent, so the increment, goal setup and package and client
						// updates below still run.
						bool saveExists = false;
						try {
								saveExists = Deserialize ();
						}
						catch (Exception e) {
								Debug.LogException (e);
						}
						SessionsCount++;
						// Goal setup runs when there is no save or the save is from version 1003
						// or older. A save with no appVersion counts as 1002 and gets Setup; a
						// save written by version 1400 skips it.
						if (!saveExists || _saveAppVersion <= 1003)
						{
								_goalsManager.Setup();
						}

						// Levels 0 and 1 are processed on every launch, whether or not a save was
						// loaded.
						this.FashionPackagesManager.ProcessLevelEarned (0);
						this.FashionPackagesManager.ProcessLevelEarned (1);
						this.ClientsManager.LockAndUnlockClients ();
				}
				catch (Exception e) {
						Debug.LogException (e);
				}
				loader.intervalProgress += 0.1f;
				yield return null;

				try
				{
						// New client requests are generated only when none are pending. This also
						// holds when the earlier steps failed and nothing was loaded.
						if (this.ClientsManager.GetRequests().Count == 0)
								this.ClientsManager.RefreshNewClientRequests ();
				}
				catch (Exception e) {
						Debug.LogException (e);
				}

				loader.intervalProgress += 0.1f;
				yield return null;
		}

		/// <summary>
		/// Builds one dictionary with a fixed key per subsystem and writes it as XML to the save
		/// path. The subsystems' Serialize calls run outside the try block, so an exception there
		/// reaches the caller. Only a failed write is caught here. All subsystems must exist, or
		/// the dictionary build throws.
		/// </summary>
		public void Serialize ()
		{
				Dictionary<string, object> plistData = new Dictionary<string, object> () 
				{
						{ "formatVersion", _formatVersion },
						{ "appVersion", AppVersion },
						{ "sessionsCount", SessionsCount},
						{ "firstLaunchTime", FirstLaunchTime.ToString(CultureInfo.InvariantCulture)},
						{ "ingameTime", IngameTime.ToString()},
						{ "playerProgress", _playerProgress.Serialize () }, 
						{ "models", _clothesModelManager.Serialize () },
						{ "materials", _clothesMaterialsManager.Serialize () },
						{ "decorations", _clothesDecorationsManager.Serialize ()  },
						{ "packages", _packagesManager.Serialize () },
						{ "portfolio", _portfolioManager.Serialize () },
						{ "archive", _archiveManager.Serialize () },
						{ "boutique", _boutique.Serialize () },
						{ "clients", _clientsManager.Serialize () },
						{ "tutorial", _tutorialModel.Serialize () },
						{ "audio", _audioManager.Serialize () },
						{ "scratch", _bonusRewardsManager.Serialize () },
						{ "goals", _goalsManager.Serialize () },
						{ "statistics", _statistics.Serialize () }
				};
		
				// A failed write is only logged. It is not rethrown and does not set
				// SerializationError.
				try {
						PlistCS.Plist.writeXml (plistData, DiskTools.SaveDataPath);
				}
				catch (Exception e) {
						Debug.LogError ("AppModel: Application serialization error: " + e.Message);
				}
		}
	
		/// <summary>
		/// Returns false when no save file exists, and true once every section has been read. Any
		/// exception is logged and rethrown, so an existing file never yields false. If one
		/// subsystem throws partway through, the ones before it keep their loaded state and the
		/// ones after it keep their defaults.
		/// </summary>
		public bool Deserialize ()
		{
				if( File.Exists( DiskTools.SaveDataPath ) )
				{
						Boolean loaded = false;
						try {
								Dictionary<string, object> saveData = (Dictionary<string, object>)PlistCS.Plist.readPlist (DiskTools.SaveDataPath);

								// Saves without appVersion are treated as version 1002, which is
								// 1003 or older, so AppInit runs goal Setup for them.
								if (!saveData.ContainsKey ("appVersion"))
										_saveAppVersion = 1002;
								else
										_saveAppVersion = (Int32)saveData["appVersion"];

								if (saveData.ContainsKey ("formatVersion"))
										_formatVersion = (Int32)saveData["formatVersion"];

								if( saveData.ContainsKey( "sessionsCount" ) )
										SessionsCount = (Int32)saveData["sessionsCount"];

				                // Both times are stored and read back in the invariant culture, so a
				                // save reads the same whatever the device's locale.
				                if (saveData.ContainsKey ("firstLaunchTime"))
				                        FirstLaunchTime = DateTime.Parse ((string)saveData["firstLaunchTime"], CultureInfo.InvariantCulture);	
			                		
								if( saveData.ContainsKey( "ingameTime" ) )
										IngameTime = TimeSpan.Parse( (string)saveData["ingameTime"], CultureInfo.InvariantCulture );

								// Each section is optional. A save that lacks, say, "statistics"
								// leaves that subsystem unchanged.
								DeserializeModel(saveData, "playerProgress", _playerProgress);
								DeserializeModel (saveData, "packages", _packagesManager);			
								DeserializeModel (saveData, "models", _clothesModelManager);
								DeserializeModel (saveData, "materials", _clothesMaterialsManager);
								DeserializeModel (saveData, "decorations", _clothesDecorationsManager);
								DeserializeModel (saveData, "portfolio", _portfolioManager);
								DeserializeModel (saveData, "archive", _archiveManager);
								DeserializeModel (saveData, "boutique", _boutique);
								DeserializeModel (saveData, "clients", _clientsManager);
								DeserializeModel (saveData, "tutorial", _tutorialModel);
								DeserializeModel (saveData, "audio", _audioManager);
								DeserializeModel (saveData, "scratch", _bonusRewardsManager);
								DeserializeModel (saveData, "goals", _goalsManager);
								DeserializeModel (saveData, "statistics", _statistics);


								loaded = true;
						}
						catch (NullReferenceException nre) {
								Debug.LogError ("AppModel: Null Reference in Application deserialization: " + nre.ToString ());
								throw;
						}
						catch (IOException ioe) {
								Debug.LogError ("AppModel: Error in reading plist: " + ioe.ToString ());
								throw;
						}
						catch (DataMisalignedException dme) {
								Debug.LogError ("AppModel: Error in reading plist: " + dme.ToString ());
								throw;
						}
						catch (ApplicationException ae) {
								Debug.LogError ("AppModel: Error in reading plist: " + ae.ToString ());
								throw;
						}
						catch (Exception e) {
								SerializationError = true;
								Debug.LogError ("AppModel: General application deserialization error: " + e.ToString () + ". Leaving default values.");
								throw;
						}
						return loaded;
				}
				return false;
		}

		/// <summary>
		/// Deletes the save file, the app state file and the generated content directory with its
		/// contents. All three share one try block, so the first failure is logged and the
		/// deletions after it are skipped. The in-memory model is left as it is.
		/// </summary>
		public void DropSaves ()
		{
				Debug.Log ("Dropping save files");

				try {	
						File.Delete (DiskTools.SaveDataPath);
						File.Delete (DiskTools.AppStatePath);
						// Directory.Delete throws when the directory is missing; File.Delete does
						// not throw for a missing file.
						Directory.Delete (DiskTools.GeneratedContentDirectory, true);
				}  catch (Exception e) {
						Debug.LogError (e.Message);
				}
		}

		public void StartSession ()
		{
				LastSessionTime = DateTime.UtcNow;
		}

		/// <summary>
		/// For example, a session started at 10:00 and ended at 10:30 UTC adds 30 minutes. Calling
		/// this twice without StartSession in between adds the overlapping span twice.
		/// </summary>
		public void EndSession ()
		{
				IngameTime += DateTime.UtcNow - LastSessionTime;
		}

		/// <summary>
		/// Hands the named section to the subsystem only when the lookup succeeds; otherwise the
		/// subsystem keeps whatever state it already has.
		/// </summary>
		void DeserializeModel (Dictionary<string, object> plistData, string key, IPlistSerializable serializable)
		{
				Dictionary<string, object> itemData;
				if (XtensionMethods.TryGetValue (plistData, key, out itemData))
						serializable.Deserialize (itemData);
		}
}
