// The level editor's panels, as the editor scene would hold them: the Properties panel with a
// button per action, each shown for the kinds of object it acts on (PropertyPanel.showFor), the
// sub-panels those buttons open (rotation, colour, blade speed and turn, pipe pressure,
// backgrounds), and the item editors with the prefabs they swap between.
using System;
using System.Linq;
using Assets.Scripts.Enums;
using LevelCreator;
using UnityEngine;
using UnityEngine.UI;
using static Host.Build;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>The objects that turn and flip: the items with a body of their own.</summary>
		private static readonly string[] Turning = { "Goal", "Trampoline", "Fan", "Blender", "PaintGun", "Pipe", "DeathSprayCans", "Razor", "Lever", "Seesaw", "Spike", "BalloonGroup" };

		/// <summary>The backgrounds' unlocking levels, the thresholds of MenuParent's area comics.</summary>
		private static readonly int[] BackgroundLevels = { 0, 21, 51, 81, 101 };

		private static void EditorPanels(LevelCreatorManager manager, Transform canvas)
		{
			RectTransform properties = Img("Properties", canvas, new Vector2(800, 0), new Vector2(300, 960), Color.white, false).rectTransform;
			manager.propertiesPanel = Slide(properties.gameObject, "subPanelProperties", new Vector2(400, 0));
			PropertyPanel Row(string name, int row, Action<PropertyPanel> action, params string[] showFor) =>
				PropertyButton(name, properties, new Vector2(0, 427 - 95 * row), action, showFor);

			Row("Delete", 0, p => p.DeleteObject());
			Row("Invert", 1, p => p.InvertObject(), Turning);
			Row("Rotate", 2, p => p.RotateObject(), Turning.Append("Saw").ToArray());
			Row("Color", 3, p => manager.ShowSubPanelColor(), "Goal", "BaseBlob", "Seesaw");

			manager.groupUI = New("GroupUI", canvas).AddComponent<GroupEditorUI>();
			manager.groupUI.btnAddAnchor = Row("AddAnchor", 3, p => p.AddAnchor(), "GroupCreator").gameObject;
			manager.groupUI.btnRemoveAnchor = Row("RemoveAnchor", 4, p => p.RemoveAnchor(), "GroupCreator").gameObject;
			manager.groupUI.btnCloseGroup = Row("CloseLoop", 5, p => p.SetGroupClosed(true), "GroupCreator").gameObject;
			manager.groupUI.btnOpenGroup = Row("OpenLoop", 5, p => p.SetGroupClosed(false), "GroupCreator").gameObject;
			manager.groupUI.btnOpenAll = Row("SetAllOpen", 6, p => p.SetAllOpen(), "Path").gameObject;
			manager.groupUI.btnCloseAll = Row("SetAllClose", 7, p => p.SetAllClose(), "Path").gameObject;
			manager.groupUI.btnCloseLeft = Row("SetRightOpen", 8, p => p.SetRightOpen(), "Path").gameObject;
			manager.groupUI.btnCloseRight = Row("SetLeftOpen", 9, p => p.SetLeftOpen(), "Path").gameObject;

			BladeEditorUI blades = manager.bladeUI = New("BladeUI", canvas).AddComponent<BladeEditorUI>();
			blades.btn2Blade = Row("SwitchTo2BladeSmooth", 3, p => p.SwitchTo2BladeSmooth(), "Spike").gameObject;
			blades.btn2BladeTriggered = Row("SwitchTo2BladeTriggered", 4, p => p.SwitchTo2BladeTriggered(), "Spike").gameObject;
			blades.btn4Blade = Row("SwitchTo4BladeSmooth", 5, p => p.SwitchTo4BladeSmooth(), "Spike").gameObject;
			blades.btn4BladeTriggered = Row("SwitchTo4BladeTriggered", 6, p => p.SwitchTo4BladeTriggered(), "Spike").gameObject;
			blades.btnRotateSpeed = Row("ChangeSpinSpeed", 7, p => p.ChangeSpinSpeed(), "Spike").gameObject;
			blades.btnRotateAmount = Row("ChangeRotationAmount", 8, p => p.ChangeRotationAmount(), "Spike").gameObject;
			blades.prefab2Blade = CreatorPrefab("Spike2");
			blades.prefab2BladeTriggered = CreatorPrefab("Spike2Triggered");
			blades.prefab4Blade = CreatorPrefab("Spike");
			blades.prefab4BladeTriggered = CreatorPrefab("SpikeTriggered");

			SawEditorUI saws = manager.sawUI = New("SawUI", canvas).AddComponent<SawEditorUI>();
			saws.btnSmoothSaw = Row("SwitchToSmoothSaw", 3, p => p.SwitchToSmoothSaw(), "Saw").gameObject;
			saws.btnTriggeredSaw = Row("SwitchToTriggeredSaw", 4, p => p.SwitchToTriggeredSaw(), "Saw").gameObject;
			saws.prefabSmoothSaw = CreatorPrefab("Saw");
			saws.prefabTriggeredSaw = CreatorPrefab("SawTriggered");

			PaintGunEditorUI guns = manager.paintGunUI = New("PaintGunUI", canvas).AddComponent<PaintGunEditorUI>();
			guns.btnOneHopper = Row("ChangeHopperSize1", 3, p => p.ChangeHopperSize(1), "PaintGun").gameObject;
			guns.btnTwoHopper = Row("ChangeHopperSize2", 4, p => p.ChangeHopperSize(2), "PaintGun").gameObject;
			guns.btnThreeHopper = Row("ChangeHopperSize3", 5, p => p.ChangeHopperSize(3), "PaintGun").gameObject;
			guns.prefabOneHopper = CreatorPrefab("PaintGun");
			guns.prefabTwoHopper = CreatorPrefab("PaintGun2");
			guns.prefabThreeHopper = CreatorPrefab("PaintGun3");

			for (int can = 1; can <= 3; can++)
			{
				int index = can;
				Row("ChangeSprayColor" + can, 2 + can, p => p.ChangeSprayColor(index), "DeathSprayCans");
			}
			PipeEditorUI pipes = New("PipeUI", canvas).AddComponent<PipeEditorUI>();
			Row("ChangePressure", 3, p => pipes.ShowPressureSlider(), "Pipe");

			// The sub-panels, beside the Properties panel.
			Transform rotate = SubPanel(manager, canvas, "subPanelRotate");
			RotationSlider rotation = rotate.gameObject.AddComponent<RotationSlider>();
			rotation.slider = SliderBar("RotationSlider", rotate, 0f, 360f, rotation.ProcessInput);
			blades.speedSlider = SliderBar("SpeedSlider", SubPanel(manager, canvas, "subPanelSpeed"), 0f, 1f, blades.SetSpeed);
			blades.rotationAmountSlider = SliderBar("RotationAmountSlider", SubPanel(manager, canvas, "subPanelRotateAmount"), 0f, 0.5f, blades.SetRotationAmount);
			pipes.pressureSlider = SliderBar("PressureSlider", SubPanel(manager, canvas, "subPanelPressure"), 0f, 20f, pipes.SetPressure);

			Transform colors = SubPanel(manager, canvas, "subPanelColor", 860);
			SelectionGroupManager colorGroup = colors.gameObject.AddComponent<SelectionGroupManager>();
			colorGroup.isColor = true;
			colorGroup.properties = Enumerable.Range(0, (int)BlobColor.Water + 1).Select(i =>
				PropertyButton("Color" + (BlobColor)i, colors, new Vector2(0, 350 - 100 * i), p => p.ChangeObjectColor(i))).ToArray();

			Transform backgrounds = SubPanel(manager, canvas, "subPanelBackground", 560);
			SelectionGroupManager backgroundGroup = backgrounds.gameObject.AddComponent<SelectionGroupManager>();
			backgroundGroup.isBackground = true;
			backgroundGroup.properties = Enumerable.Range(0, BackgroundLevels.Length).Select(i =>
			{
				PropertyPanel button = PropertyButton("Background" + (AreaTypes)i, backgrounds, new Vector2(0, 200 - 100 * i), p => p.ChangeBackground(i));
				button.unlocksAtLevel = BackgroundLevels[i];
				return button;
			}).ToArray();
			UiButton("Backgrounds", canvas, new Vector2(-100, 480), "Backgrounds", () => manager.ShowSubPanel("subPanelBackground", true));
		}

		private static SubPanel Slide(GameObject panel, string name, Vector2 hiddenOffset)
		{
			SubPanel sub = panel.AddComponent<SubPanel>();
			RectTransform rt = (RectTransform)panel.transform;
			sub.panelName = name;
			sub.lerpTransform = rt;
			sub.subPanelShown = rt.anchoredPosition;
			sub.subPanelHidden = rt.anchoredPosition + hiddenOffset;
			return sub;
		}

		/// <summary>A sub-panel left of the Properties panel, hidden until its button opens it.</summary>
		private static Transform SubPanel(LevelCreatorManager manager, Transform canvas, string name, float height = 200)
		{
			RectTransform rt = Img(name, canvas, new Vector2(480, 0), new Vector2(300, height), Color.white, false).rectTransform;
			manager.subPanels.Add(Slide(rt.gameObject, name, new Vector2(0, -800)));
			return rt;
		}

		private static Slider SliderBar(string name, Transform parent, float min, float max, Action onChange)
		{
			Slider slider = Img(name, parent, Vector2.zero, new Vector2(260, 60)).gameObject.AddComponent<Slider>();
			slider.minValue = min;
			slider.maxValue = max;
			slider.onValueChanged.AddListener(_ => onChange());
			return slider;
		}

		private static PropertyPanel PropertyButton(string name, Transform parent, Vector2 position, Action<PropertyPanel> action, params string[] showFor)
		{
			Image image = Img(name, parent, position, new Vector2(240, 90));
			PropertyPanel panel = image.gameObject.AddComponent<PropertyPanel>();
			panel.icon = image;
			panel.showFor = showFor;
			panel.lockImage = Ui(name + "Lock", image.transform, Vector2.zero, new Vector2(40, 40), false).gameObject;
			panel.selectedImage = Ui(name + "Selected", image.transform, Vector2.zero, new Vector2(40, 40), false).gameObject;
			panel.onClick.AddListener(() => action(panel));
			Label(name + "Label", image.transform, name);
			return panel;
		}
	}
}
