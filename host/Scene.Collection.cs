using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// The title scene's part for characters, equipment, skills, components and the draws.
public static partial class TitleScene
{
	static void AuthorCollection(Dictionary<Type, Component> made)
	{
		Panel<CharacterViewController>(made, UIViewType.Character);
		Panel<RenderCharacterController>(made, UIViewType.Character);
		Panel<EquipmentsViewController>(made, UIViewType.Equipments);
		Panel<EquipmentInfoViewController>(made, UIViewType.Equipment_info);
		Panel<SkillsViewController>(made, UIViewType.Skills);
		Panel<SkillInfoViewController>(made, UIViewType.Skill_info);
		Panel<ComponentsViewController>(made, UIViewType.Component);
		Panel<ComponentInfoViewController>(made, UIViewType.Component_info);
		Panel<CollectionsViewController>(made, UIViewType.Collection);
		Panel<CollectionInfoController>(made, UIViewType.Collection_info);
		Panel<DrawBoosterViewController>(made, UIViewType.Draw_booster);
		Panel<DrawBoosterResultViewController>(made, UIViewType.Draw_booster_result);
		Panel<DrawComponentsViewController>(made, UIViewType.Draw_comp);
		Panel<DrawEquipmentsViewController>(made, UIViewType.Draw_equ, UIViewType.Equipments);
		Panel<DrawEquipmentsResultViewController>(made, UIViewType.Draw_equ_result);

		// The buy group is the coin price button, the buy-now group the gem price button.
		CharacterViewController characters = Made<CharacterViewController>(made);
		if (characters != null)
		{
			characters.buyGrp = characters.price1Btn.gameObject;
			characters.buyNowGrp = characters.price2Btn.gameObject;
		}
		// The level-up buttons, whose type no code sets (the views set their parameters).
		if (Made<EquipmentInfoViewController>(made) != null)
			Made<EquipmentInfoViewController>(made).lvBtn.type = MenuBtnType.lv_equ;
		if (Made<SkillInfoViewController>(made) != null)
			Made<SkillInfoViewController>(made).lvBtn.type = MenuBtnType.lv_skill;
		if (Made<ComponentInfoViewController>(made) != null)
			Made<ComponentInfoViewController>(made).lvBtn.type = MenuBtnType.lv_comp;

		// The character render: each character placed apart with its camera point, and the render camera.
		RenderCharacterController render = Made<RenderCharacterController>(made);
		if (render != null)
		{
			render.renderCamera = new GameObject("renderCamera").AddComponent<Camera>();
			render.renderCamera.transform.parent = render.transform;
			for (int i = 1; i <= 7; i++)
			{
				GameObject character = UnityEngine.Object.Instantiate(Resources.Load("Characters/p_" + i.ToString("00"))) as GameObject;
				character.transform.parent = render.transform;
				character.transform.position = new Vector3(10f * i, 0f, 0f);
				Transform camPt = new GameObject("camPt").transform;
				camPt.parent = character.transform;
				camPt.localPosition = new Vector3(0f, 1f, -3f);
				PlayerController player = character.GetComponent<PlayerController>();
				render.entries.Add(new RenderCharacterEntry { characterID = i.ToString(), character = player, camPt = camPt });
				// Shown idle, it plays its idle clips in turn: it has another besides the default one.
				AnimationClip idle = new AnimationClip();
				idle.name = "idle_alt";
				character.GetComponent<Animation>().AddClip(idle, idle.name);
				player.clipsIdle.Add(idle);
			}
		}

		// The booster spinner: one object per booster slot (Values.SpinIndex 0-8).
		DrawBoosterViewController booster = Made<DrawBoosterViewController>(made);
		if (booster != null)
		{
			booster.spinAnimation = new GameObject("spinAnimation").AddComponent<SpinObjectsAnimation>();
			booster.spinAnimation.transform.parent = booster.transform;
			booster.spinAnimation.objects = new GameObject[9];
			for (int i = 0; i < 9; i++)
			{
				booster.spinAnimation.objects[i] = new GameObject("booster" + i);
				booster.spinAnimation.objects[i].transform.parent = booster.spinAnimation.transform;
			}
		}

		// The component and collection rows, made by the views' own editor generators; a collection row is the
		// button that opens its info.
		CollectionsViewController collections = Made<CollectionsViewController>(made);
		if (collections != null)
		{
			collections.item.AddComponent<BoxCollider>();
			collections.item.AddComponent<UIButton>();
			collections.item.AddComponent<MenuBtn>().type = MenuBtnType.to_collection_info;
			// Rows wake with the scene, after their inspector parameter (the number) is set.
			collections.item.SetActive(false);
			Generate(collections, "sim");
			foreach (Transform row in collections.grid.transform)
			{
				MenuBtn btn = row.GetComponent<MenuBtn>();
				btn.hasParameterFromInspector = true;
				btn.parameterFromInspectorType = MenuBtnPrmType._int;
				btn.parameterFromInspector = row.GetComponent<CollectionItemViewController>().num.ToString();
				row.gameObject.SetActive(true);
			}
		}
		if (Made<ComponentsViewController>(made) != null)
			Generate(Made<ComponentsViewController>(made), "sim");

		// The draw buttons, each with its draw's name.
		DrawComponentsViewController drawComp = Made<DrawComponentsViewController>(made);
		if (drawComp != null)
		{
			DrawButton(drawComp.nrmBtn, MenuBtnType.start_draw_comp, "normal");
			DrawButton(drawComp.advBtn, MenuBtnType.start_draw_comp, "advanced");
			DrawButton(drawComp.preBtn, MenuBtnType.start_draw_comp, "premium");
		}
		DrawEquipmentsViewController drawEqu = Made<DrawEquipmentsViewController>(made);
		if (drawEqu != null)
		{
			drawEqu.preBtn_gem.gameObject.AddComponent<BoxCollider>();
			drawEqu.preBtn_gem.gameObject.AddComponent<UIButton>();
			DrawButton(drawEqu.nrmBtn, MenuBtnType.start_draw_equ, "normal");
			DrawButton(drawEqu.preBtn, MenuBtnType.start_draw_equ, "premium_gold");
			DrawButton(drawEqu.preBtn_gem, MenuBtnType.start_draw_equ, "premium_gem");
		}
	}

	static void DrawButton(MenuBtn btn, MenuBtnType type, string draw)
	{
		btn.type = type;
		btn.hasParameterFromInspector = true;
		btn.parameterFromInspectorType = MenuBtnPrmType._string;
		btn.parameterFromInspector = draw;
	}

	static void Generate(Component owner, string contextMenu)
	{
		owner.GetType().GetMethod(contextMenu, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(owner, null);
	}
}
