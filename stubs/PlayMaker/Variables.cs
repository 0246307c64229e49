// Small working replacement for PlayMaker (variables, events and the action attributes), written from the game's
// calls; no part of the game.
using System;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	[Serializable] public class FsmFloat { public float Value; public static implicit operator FsmFloat(float value) { return new FsmFloat { Value = value }; } }
	[Serializable] public class FsmInt { public int Value; public static implicit operator FsmInt(int value) { return new FsmInt { Value = value }; } }
	[Serializable] public class FsmBool { public bool Value; public static implicit operator FsmBool(bool value) { return new FsmBool { Value = value }; } }
	[Serializable] public class FsmGameObject { public GameObject Value; public static implicit operator FsmGameObject(GameObject value) { return new FsmGameObject { Value = value }; } }

	public enum OwnerDefaultOption { UseOwner, SpecifyGameObject }

	/// <summary>The FSM's own GameObject, or the one specified (Fsm.GetOwnerDefaultTarget).</summary>
	[Serializable] public class FsmOwnerDefault { public OwnerDefaultOption OwnerOption; public FsmGameObject GameObject = new FsmGameObject(); }

	/// <summary>An event by name; transitions are looked up by it.</summary>
	[Serializable]
	public class FsmEvent
	{
		/// <summary>Sent by the FSM when every action of the current state has finished.</summary>
		public static readonly FsmEvent Finished = new FsmEvent("FINISHED");

		public string Name;

		FsmEvent() { }
		public FsmEvent(string name) { Name = name; }
	}

	// Attributes the editor reads; here they carry nothing.
	public enum ActionCategory { Math }
	public enum UIHint { Variable }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActionCategoryAttribute : Attribute
	{
		public ActionCategoryAttribute(string category) { }
		public ActionCategoryAttribute(ActionCategory category) { }
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string text) { } }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RequiredFieldAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class CheckForComponentAttribute : Attribute { public CheckForComponentAttribute(Type type) { } }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HasFloatSliderAttribute : Attribute { public HasFloatSliderAttribute(float minValue, float maxValue) { } }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class UIHintAttribute : Attribute { public UIHintAttribute(UIHint hint) { } }
}
