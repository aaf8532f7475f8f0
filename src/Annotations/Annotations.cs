/*
 * Declares a marker attribute for methods and several annotation enums. In the [Flags] enums, some
 * composite members share bits with single ones.
 */
using System;

namespace LT8277.Annotations
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
	{
	}

	public enum AssertionConditionType
	{
		IS_TRUE =0,
		IS_FALSE =1,
		IS_NULL =2,
		IS_NOT_NULL =3,
	}

	[Flags]
	public enum CollectionAccessType
	{
		None = 0b00,
		Read = 0b01,
		ModifyExistingContent = 0b10,
		/// <summary>
		/// UpdatedContent includes the ModifyExistingContent bit (0b010) plus 0b100, so a
		/// HasFlag(ModifyExistingContent) test also matches it.
		/// </summary>
		UpdatedContent = 0b110
	}

	[Flags]
	public enum ImplicitUseKindFlags
	{
		/// <summary>
		/// Default combines Access, Assign and InstantiatedWithFixedConstructorSignature (0b0001 |
		/// 0b0010 | 0b0100).
		/// </summary>
		Default = 0b0111,
		Access = 0b0001,
		Assign = 0b0010,
		InstantiatedWithFixedConstructorSignature = 0b0100,
		InstantiatedNoFixedConstructorSignature = 0b1000,
	}

	[Flags]
	public enum ImplicitUseTargetFlags
	{
		Default = 0b0001,
		Itself = 0b0001,
		Members = 0b0010,
		WithInheritors = 0b0100,
		WithMembers = 0b0011,
	}
}
