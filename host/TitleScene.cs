using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Builds the "title" scene as its scene file would hold it: a GameObject per game controller, a GameObject per
// view controller with blank widgets, and the placeholder prefabs the game instantiates. No art, no other layout.
public static partial class TitleScene
{
	// Game controllers in the order their Awake runs.
	static readonly Type[] Controllers = {
		typeof(GlobalSettings), typeof(Localization), typeof(DevicesLanguageChecking), typeof(AudioController),
		typeof(OnBeforeSceneLoad), typeof(TimeController), typeof(KakaoController), typeof(MunerisController),
		typeof(AccountController), typeof(MenuController), typeof(GameController), typeof(PriceController),
		typeof(StageController), typeof(StageInfoController), typeof(StageRewardController), typeof(RoadController),
		typeof(CoinsController), typeof(PowerupsController), typeof(InputController), typeof(CameraController),
		typeof(TutorialController), typeof(GameSessionDataController), typeof(CharactersController),
		typeof(EquipmentsController), typeof(ComponentsController), typeof(SkillsController),
		typeof(DrawBoosterController), typeof(DrawComponentsController), typeof(DrawEquipmentsController),
		typeof(DailyRewardController), typeof(DailyMissionController),
		typeof(GiftController), typeof(MailController), typeof(RequestsController), typeof(FacebookController),
		typeof(FlurryController), typeof(EventSystemController), typeof(MunerisAppVersionController),
		typeof(PropellerExample), typeof(TitleController),
	};

	// The row templates that views instantiate, with the components their code looks up on a row.
	static readonly Dictionary<string, Type[]> Rows = new Dictionary<string, Type[]> {
		{ "ComponentsViewController.item", new Type[] { typeof(ComponentItemViewController) } },
		{ "EquipmentsViewController.item", new Type[] { typeof(EquipmentItemViewController) } },
		{ "SkillsViewController.item", new Type[] { typeof(SkillItemViewController) } },
		{ "CollectionsViewController.item", new Type[] { typeof(CollectionItemViewController) } },
		{ "DailyMissionViewController.dailyMissionGrid", new Type[] { typeof(UIDragScrollView), typeof(DailyMissionGrid) } },
		{ "MessageViewController.mailPrefab", new Type[] { typeof(UIDragScrollView), typeof(MailGrid) } },
		{ "EnergyRequestViewController.btnPrefab", new Type[] { typeof(UISprite), typeof(UIDragScrollView), typeof(FriendEnergyRequestBtn) } },
		{ "InviteViewController.btnPrefab", new Type[] { typeof(UISprite), typeof(UIDragScrollView), typeof(InviteRequestBtn) } },
		{ "TellRequestViewController.btnPrefab", new Type[] { typeof(UISprite), typeof(UIDragScrollView), typeof(TellRequestBtn) } },
		{ "MainViewController.rankingItem", new Type[] { typeof(UISprite), typeof(UIDragScrollView), typeof(RankingRequestBtn) } },
	};

	public static void Build()
	{
		EngineLoop.LoadLevelHandler = delegate(string name) { Build(); };
		RegisterRunPrefabs();
		List<GameObject> scene = new List<GameObject>();
		Dictionary<Type, Component> made = new Dictionary<Type, Component>();
		foreach (Type type in Controllers)
		{
			// Controllers kept by DontDestroyOnLoad from an earlier load stay the only ones.
			if (UnityEngine.Object.FindObjectOfType(type) != null) continue;
			GameObject go = new GameObject(type.Name);
			go.SetActive(false);
			made[type] = go.AddComponent(type);
			AddWidgets(made[type]);
			scene.Add(go);
		}
		foreach (Type type in typeof(MenuController).Assembly.GetTypes())
		{
			if (!IsView(type) || UnityEngine.Object.FindObjectOfType(type) != null) continue;
			GameObject go = new GameObject(type.Name);
			go.SetActive(false);
			made[type] = go.AddComponent(type);
			AddWidgets(made[type]);
			scene.Add(go);
		}
		// What the scene file sets beyond blank widgets, by the area of the game it serves.
		AuthorMenus(made);
		AuthorRun(made);
		AuthorShop(made);
		AuthorCollection(made);
		AuthorDaily(made);
		AuthorSocial(made);
		foreach (GameObject go in scene) go.SetActive(true);
	}

	// Shows the view's object only while one of its views is up, as its UIViewComponent in the scene file does.
	static void Panel<T>(Dictionary<Type, Component> made, params UIViewType[] views) where T : Component
	{
		T view = Made<T>(made);
		if (view != null) Panel(view.gameObject, views);
	}

	static void Panel(GameObject go, params UIViewType[] views)
	{
		if (go.GetComponent<UIViewComponent>() == null)
			go.AddComponent<UIViewComponent>().belongsView = new List<UIViewType>(views);
	}

	internal static T Made<T>(Dictionary<Type, Component> made) where T : Component
	{
		Component c;
		return made.TryGetValue(typeof(T), out c) ? (T)c : null;
	}

	static bool IsView(Type type)
	{
		return typeof(MonoBehaviour).IsAssignableFrom(type) && !type.IsAbstract &&
			(type.Name.EndsWith("ViewController") && !type.Name.EndsWith("ItemViewController")
			|| type == typeof(TitleSplashController) || type == typeof(UseOfTermController) || type == typeof(ResumeCountdownController)
			|| type == typeof(RenderCharacterController) || type == typeof(CollectionInfoController));
	}

	// Null widget fields (UILabel, UISprite, UIGrid, ...) and panel objects get a blank child carrying that widget;
	// row template fields get a template carrying the row's components.
	static void AddWidgets(Component owner)
	{
		foreach (FieldInfo f in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
		{
			if (!f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0) continue;
			if ((UnityEngine.Object)(f.GetValue(owner) as UnityEngine.Object) != null) continue;
			Type[] row;
			if (Rows.TryGetValue(owner.GetType().Name + "." + f.Name, out row))
			{
				GameObject template = new GameObject(f.Name);
				EngineLoop.RegisterPrefab("ui/" + owner.GetType().Name + "/" + f.Name, template);
				foreach (Type type in row)
					AddWidgets(template.AddComponent(type));
				f.SetValue(owner, template);
				continue;
			}
			if (f.FieldType.IsArray && IsWidget(f.FieldType.GetElementType()) && ((Array)f.GetValue(owner)).Length == 0)
			{
				// A row of widgets: eight slots, as many as the longest row the views index.
				Array slots = Array.CreateInstance(f.FieldType.GetElementType(), 8);
				for (int i = 0; i < slots.Length; i++)
				{
					// A button sits in its box sprite, which the views recolour.
					Transform parent = f.FieldType == typeof(UIButton[]) ? ((Component)Widget(owner.transform, f.Name + i, typeof(UISprite))).transform : owner.transform;
					slots.SetValue(Widget(parent, f.Name + i, f.FieldType.GetElementType()), i);
				}
				f.SetValue(owner, slots);
			}
			else if (IsWidget(f.FieldType))
				f.SetValue(owner, Widget(owner.transform, f.Name, f.FieldType));
		}
	}

	// NGUI widgets, the game's buttons, audio sources and plain objects.
	static bool IsWidget(Type type)
	{
		return type == typeof(GameObject) || type == typeof(AudioSource) || typeof(Component).IsAssignableFrom(type) && type.Namespace == null
			&& (type.Assembly == typeof(UILabel).Assembly || type.Name.EndsWith("Btn"));
	}

	static object Widget(Transform parent, string name, Type type)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent;
		// An object that is a button has its collider and its button colours.
		if (name.EndsWith("Btn", StringComparison.OrdinalIgnoreCase))
		{
			child.AddComponent<BoxCollider>();
			child.AddComponent<UIButton>();
		}
		// A tween slot gets the plainest tween, one that scales its object.
		return type == typeof(GameObject) ? (object)child : child.AddComponent(type == typeof(UITweener) ? typeof(TweenScale) : type);
	}

	static GameObject Prefab(string path)
	{
		GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		EngineLoop.RegisterPrefab(path, go);
		return go;
	}

}
