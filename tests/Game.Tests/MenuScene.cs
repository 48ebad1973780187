using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Test helper: the menu scene "newUI" as the engine scene holds it (every field set before Awake),
/// the "Shop" tutorial prefab that UIController loads, and a person's input on the scene.
/// Menus are roots at the origin; each button is a child GUITexture of its menu (scale 0: its
/// pixel inset alone) with its own place on the screen: menus' buttons in a grid of cells, stage
/// buttons in ten cells a page, shop items in pages of their slider above the grid.
/// </summary>
internal sealed class MenuScene
{
	public UIController ui;
	public MainMenuController main;
	public QuitMenuController quit;
	public OptionsButtonController options;
	public TutorialButtonController help;
	public CreditsButtonController credits;
	public LevelSelectButtonController level;
	public PrepareButtonController prepare;
	public ShopButtonController shop;
	public MoneyButtonController money;
	public LevelUpButtonController levelUp;
	public InnerPurchaseButtonController innerPurchase;
	public DailyBonusMenu dailyBonus;
	public LimitedPurchaseButtonController limited;
	public LimitedPurchaseSuccessButtonController limitedSuccess;
	public BackgroundTitleController title;
	public UIPlayerController player;

	// Array lengths of the fields filled in by name (others: 2).
	private static readonly Dictionary<string, int> lengths = new Dictionary<string, int>
	{
		{ "levelPageGUITexture", 6 }, { "levelTexture", 6 }, { "moneyTypeSwitcherArray", 6 }, { "itemLv", 5 },
		{ "star", 3 }, { "missionEvaluate", 3 }, { "missionString", 3 },
	};

	private List<Component> made = new List<Component>();
	private int cells;

	/// <summary>
	/// Registers the scene for Application.LoadLevel("newUI") and loads it (a frame); each later
	/// load of "newUI" builds it again into the same fields.
	/// </summary>
	public static MenuScene Load()
	{
		MenuScene scene = new MenuScene();
		Engine.RegisterScene("newUI", scene.Build);
		Application.LoadLevel("newUI");
		Engine.Frame();
		return scene;
	}

	/// <summary>
	/// Loads the scene and waits out the title and the main menu's slide (on Android after the fake
	/// loading): the main menu takes input.
	/// </summary>
	public static MenuScene Enter()
	{
		MenuScene scene = Load();
		Engine.Run(3f + Platform.fakeLoadingTimeLeft);
		return scene;
	}

	private void Build()
	{
		// A scene loaded again (coming back from a stage) is laid out afresh on the screen.
		made.Clear();
		cells = 0;
		GameObject root = Obj(null, "UIController");
		Add<GUITexture>(root);
		ui = Add<UIController>(root);
		ui.mainMenu = (main = Menu<MainMenuController>("MainMenu", 7)).gameObject;
		GUITexture limitedIcon = main.buttons[6].buttonGUITexture;
		limitedIcon.enabled = false;
		main.limitedAnimte = Add<LimitedPurchaseAnimate>(limitedIcon.gameObject);
		ui.quitMenu = (quit = Menu<QuitMenuController>("QuitMenu", 3)).gameObject;
		ui.optionsMenu = (options = Menu<OptionsButtonController>("OptionsMenu", 8)).gameObject;
		// The sound track lies under the music track, whose ends both share; each knob on its track.
		Rect track = options.buttons[2].buttonGUITexture.pixelInset;
		for (int i = 2; i < 6; i++)
			options.buttons[i].buttonGUITexture.pixelInset = new Rect(track.x, track.y + (i % 2 == 0 ? 12 : 0), i < 4 ? track.width : 8, 12);
		ui.tutorialMenu = (help = Menu<TutorialButtonController>("TutorialMenu", 3)).gameObject;
		ui.creditsMenu = (credits = Menu<CreditsButtonController>("CreditsMenu", 1)).gameObject;
		ui.levelMenu = (level = Menu<LevelSelectButtonController>("LevelMenu", 3)).gameObject;
		level.levelSlider = Stages("LevelSlider", 60, false);
		level.endlessLevelSlider = Stages("EndlessLevelSlider", 2, true);
		ui.prepareMenu = (prepare = Menu<PrepareButtonController>("PrepareMenu", 6)).gameObject;
		ui.shopMenu = (shop = Menu<ShopButtonController>("ShopMenu", 6)).gameObject;
		ui.moneyShow = (money = Menu<MoneyButtonController>("MoneyShow", 2)).gameObject;
		ui.levelUpMenu = (levelUp = Menu<LevelUpButtonController>("LevelUpMenu", 2)).gameObject;
		ui.innerPurchaseMenu = (innerPurchase = Menu<InnerPurchaseButtonController>("InnerPurchaseMenu", 7)).gameObject;
		ui.dailyBonusMenu = (dailyBonus = Menu<DailyBonusMenu>("DailyBonusMenu", 1)).gameObject;
		ui.limitedPurchaseMenu = (limited = Menu<LimitedPurchaseButtonController>("LimitedPurchaseMenu", 3)).gameObject;
		ui.limitedPurchaseSueccessMenu = (limitedSuccess = Menu<LimitedPurchaseSuccessButtonController>("LimitedPurchaseSuccessMenu", 1)).gameObject;
		ui.background = (title = Add<BackgroundTitleController>(Obj(null, "Background"))).gameObject;
		Add<Platform>(Obj(null, "Platform"));

		// The shop's model: a renderer per gun, melee weapon and character, an idle clip per weapon.
		GameObject model = Obj(null, "Player");
		Animation animation = Add<Animation>(model);
		ui.player = model;
		player = Add<UIPlayerController>(model);
		Add<UIPlayerAnimationController>(model);
		player.rotateSpeed = 100f;
		player.gunWeaponList = new List<UIGunWeapon>();
		player.meleeWeaponList = new List<UIMeleeWeapon>();
		player.characterList = new List<Renderer>();
		for (int i = 0; i < GlobalManager.MAX_MELEE_AMOUNT; i++)
		{
			if (i < GlobalManager.MAX_GUN_AMOUNT)
				player.gunWeaponList.Add(Weapon<UIGunWeapon>(animation, "Gun" + i, GameScene.Guns[i]));
			player.meleeWeaponList.Add(Weapon<UIMeleeWeapon>(animation, "Melee" + i, GameScene.Melees[i]));
			if (i < GlobalManager.MAX_CHARACTER_AMOUNT)
				player.characterList.Add(Add<MeshRenderer>(Obj(model.transform, "Character" + i)));
		}

		shop.playerController = prepare.playerController = player;
		shop.playerShow = prepare.playerShow = model.transform;
		player.gunSlider = shop.gunSlider = Shelf("GunSlider", ShopItemType.Gun, GlobalManager.MAX_GUN_AMOUNT);
		player.meleeSlider = shop.meleeSlider = Shelf("MeleeSlider", ShopItemType.Melee, GlobalManager.MAX_MELEE_AMOUNT);
		player.characterSlider = shop.characterSlider = Shelf("CharacterSlider", ShopItemType.Character, GlobalManager.MAX_CHARACTER_AMOUNT);
		prepare.shopButtonController = limited.shopButtonController = shop;
		limited.characterIndex = 6;
		limited.gunIndex = 14;
		limited.meleeIndex = 16;
		limited.moneyAmount = 10000;
		limited.purchaseCost = 30;

		dailyBonus.dailyBonus = new List<DailyBonusController>();
		for (int i = 0; i < GlobalManager.MAX_CONTINOUS_LOGIN_DAYS; i++)
		{
			DailyBonusController day = Add<DailyBonusController>(Obj(dailyBonus.transform, "Day" + i));
			day.bonusIsJewel = i == 4;
			day.bonusAmount = i == 4 ? 5 : (i + 1) * 500;
			dailyBonus.dailyBonus.Add(day);
		}
		Complete();
		for (int i = 0; i < innerPurchase.moneyTypeSwitcherArray.Length; i++)
		{
			InnerPurchaseMoneyTypeSwitcher pack = innerPurchase.moneyTypeSwitcherArray[i];
			pack.skuId = i;
			pack.jewelAddAmount = (i + 1) * 10;
			pack.coinAddAmount = (i + 1) * 1000;
		}
		foreach (GameObject hidden in new[] { ui.tutorialMenu, ui.creditsMenu, ui.limitedPurchaseSueccessMenu, model })
			hidden.SetActiveRecursively(false);

		Resources.Register(GlobalManager.tutorialPrefabName[13], Engine.BuildPrefab(() =>
		{
			GameObject tutorial = Add<ShopTutorial>(Obj(null, "Shop")).gameObject;
			tutorial.transform.position = new Vector3(0.5f, 0.5f, 0);   // a UI root mid-screen: the boards slide in its space
			Complete();
			return tutorial;
		}));
	}

	private GameObject Obj(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	private T Add<T>(GameObject go) where T : Component
	{
		return (T)Add(go, typeof(T));
	}

	private Component Add(GameObject go, Type type)
	{
		Component c = go.AddComponent(type);
		made.Add(c);
		if (c is FingerScaleAnimate)
			Add<GUITexture>(go).transform.localScale = Vector3.zero;
		return c;
	}

	private T Menu<T>(string name, int buttons) where T : ButtonControll
	{
		T menu = Add<T>(Obj(null, name));
		menu.buttons = Buttons(menu.transform, buttons, null);
		return menu;
	}

	// Buttons at the next free cells of the grid, or at the insets given.
	private ButtonTexture[] Buttons(Transform parent, int count, Func<int, Rect> inset)
	{
		ButtonTexture[] buttons = new ButtonTexture[count];
		for (int i = 0; i < count; i++)
		{
			GUITexture texture = Add<GUITexture>(Obj(parent, "button" + i));
			texture.pixelInset = inset == null ? Cell(cells++) : inset(i);
			texture.transform.localScale = Vector3.zero;
			buttons[i] = new ButtonTexture { buttonGUITexture = texture, scale = 0.02f };
		}
		return buttons;
	}

	// Six cells a row, 40 x 24 px, 80 px apart: the options' sliders widen by 40 px on each side.
	private static Rect Cell(int cell)
	{
		return new Rect(cell % 6 * 120 + 40, cell / 6 * 30 + 5, 40, 24);
	}

	// A level slider of stage buttons, ten a page (page p at local x = p), children of the slider.
	private LevelSlider Stages(string name, int count, bool endless)
	{
		LevelSlider slider = Add<LevelSlider>(Obj(level.transform, name));
		slider.stageList = new List<StageButtonController>();
		int first = cells;
		cells += endless ? 2 : 10;
		for (int i = 0; i < count; i++)
		{
			StageButtonController stage = Add<StageButtonController>(Obj(slider.transform, (endless ? "Endless" : "Stage") + i));
			stage.transform.localPosition = new Vector3(i / 10, 0f, 0f);
			int cell = first + i % 10;
			stage.buttons = Buttons(stage.transform, 1, b => Cell(cell));
			stage.stageIndex = i;
			stage.isEndless = endless;
			slider.stageList.Add(stage);
		}
		return slider;
	}

	// A shop slider: items in pages of three columns by two rows (page p at local x = p), each with
	// buy, equip, enhance, equipped marker and show buttons, above the menus' grid.
	private ShopSlider Shelf(string name, ShopItemType type, int count)
	{
		ShopSlider slider = Add<ShopSlider>(Obj(shop.transform, name));
		slider.playerController = player;
		slider.shopItemList = new List<ShopItemButtonController>();
		// The double weapons and the shotguns, as in the game scene (GameScene.Guns, Melees).
		string kinds = type == ShopItemType.Gun ? GameScene.Guns : type == ShopItemType.Melee ? GameScene.Melees : "";
		for (int i = 0; i < count; i++)
		{
			ShopItemButtonController item = Add<ShopItemButtonController>(Obj(slider.transform, type + "Item" + i));
			item.transform.localPosition = new Vector3(i / 6 + i % 6 / 2 * 0.33f, 0.78f + i % 2 * 0.1f, 0f);
			item.buttons = Buttons(item.transform, 5, b => new Rect(b * 30, 0, 26, 24));
			item.type = type;
			item.itemIndex = i;
			item.itemName = type + " " + i;
			item.damage = 10 + i;
			item.damageUp = 2;
			item.duration = 20 + i;
			item.durationUp = 2;
			item.extra = i % 2;
			item.isDouble = i < kinds.Length && kinds[i] == 'D';
			item.isShotGun = type == ShopItemType.Gun && kinds[i] == 'S';
			slider.shopItemList.Add(item);
		}
		return slider;
	}

	// A weapon of the model: its renderer, its idle clip among the model's animations, and its kind
	// as in the game scene (GameScene.Guns, Melees): a double weapon, or a shotgun among the guns.
	private T Weapon<T>(Animation animation, string name, char kind) where T : Component
	{
		GameObject go = Obj(animation.transform, name);
		Add<MeshRenderer>(go);
		AnimationClip idle = new AnimationClip { name = name + "Idle", length = 1f };
		animation.AddClip(idle, idle.name);
		T weapon = Add<T>(go);
		typeof(T).GetField("idleAnimation").SetValue(weapon, idle);
		typeof(T).GetField("isDouble").SetValue(weapon, kind == 'D');
		if (weapon is UIGunWeapon)
			(weapon as UIGunWeapon).isShotGun = kind == 'S';
		return weapon;
	}

	// Every public field of the game's scripts still empty gets its part: textures, materials, clips,
	// objects, transforms, GUI elements and other components (the game's: the nearest one above,
	// else a new child), arrays of them too; name lists stay empty.
	private void Complete()
	{
		for (int i = 0; i < made.Count; i++)
		{
			Component c = made[i];
			if (c.GetType().Namespace == typeof(Component).Namespace)
				continue;
			foreach (FieldInfo field in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (field.GetValue(c) != null)
					continue;
				Type type = field.FieldType;
				if (type == typeof(string[]))
				{
					field.SetValue(c, new string[0]);
				}
				else if (type.IsArray)
				{
					int count;
					Array parts = Array.CreateInstance(type.GetElementType(), lengths.TryGetValue(field.Name, out count) ? count : 2);
					for (int k = 0; k < parts.Length; k++)
						parts.SetValue(Part(c.transform, field.Name + k, type.GetElementType()), k);
					field.SetValue(c, parts);
				}
				else
				{
					field.SetValue(c, Part(c.transform, field.Name, type));
				}
			}
		}
	}

	private object Part(Transform owner, string name, Type type)
	{
		if (type == typeof(Texture2D) || type == typeof(Texture))
			return new Texture2D(1, 1) { name = name };
		if (type == typeof(Material))
			return new Material { name = name };
		if (type == typeof(AudioClip))
			return new AudioClip { name = name, length = 1f };
		if (type == typeof(GameObject))
			return Obj(owner, name);
		if (type == typeof(Transform))
			return Obj(owner, name).transform;
		if (!typeof(Component).IsAssignableFrom(type) || type == typeof(Camera))
			return null;
		for (Transform t = owner; t != null; t = t.parent)
		{
			Component above = made.Find(m => m.transform == t && type.IsInstanceOfType(m));
			if (above != null)
				return above;
		}
		return Add(Obj(owner, name), type);
	}

	// ---- A person's input ----

	/// <summary>
	/// A press at from, three held frames moving to to, a release at to: the mouse, or the first
	/// touch on Android.
	/// </summary>
	public static void Drag(Vector2 from, Vector2 to, int held = 3)
	{
		for (int i = 0; i <= held + 1; i++)
		{
			Vector2 at = i > held ? to : from + (to - from) * ((float)i / held);
			if (Application.platform == RuntimePlatform.Android)
			{
				TouchPhase phase = i == 0 ? TouchPhase.Began : i > held ? TouchPhase.Ended : from == to ? TouchPhase.Stationary : TouchPhase.Moved;
				Input.SetTouches(new Touch { phase = phase, position = at });
			}
			Input.mousePosition = at;
			Input.SetMouseButton(0, i <= held);
			Engine.Frame();
		}
		Input.SetTouches();
	}

	public static void Click(Vector2 at)
	{
		Drag(at, at);
	}

	/// <summary>
	/// A click at the centre of a button's screen rect, as its controller tests it.
	/// </summary>
	public static void Click(ButtonControll menu, int button)
	{
		Click(Centre(menu, button));
	}

	public static Vector2 Centre(ButtonControll menu, int button)
	{
		Rect r = RectOf(menu, button);
		return new Vector2(r.x + r.width / 2f, r.y + r.height / 2f);
	}

	public static Rect RectOf(ButtonControll menu, int button)
	{
		MethodInfo rect = typeof(ButtonControll).GetMethod("GetGuitextureScreenRect", BindingFlags.NonPublic | BindingFlags.Instance);
		return (Rect)rect.Invoke(menu, new object[] { menu.buttons[button].buttonGUITexture });
	}

	/// <summary>
	/// The back key: Escape reads as pressed during one frame.
	/// </summary>
	public static void Escape()
	{
		Input.PressKey(KeyCode.Escape);
		Engine.Frame();
	}
}
