/*
 * Describes a 24-byte native layout containing five nested explicit-layout unions, Union1 through
 * Union5, built the same way. Each 24-byte union holds a long at offset 0 and nests a 24-byte
 * Body, which nests a 16-byte ValueUnion, which in turn nests a 16-byte Record. Unlike
 * tagPROPVARIANT, the innermost union here declares that extra Record type.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;

/// <summary>
/// Sequential layout with Size 24 puts the outer long at offset 0 and leaves bytes 8 to 23 reserved
/// by Size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct tagVARIANT
{
	/// <summary>
	/// UnsafeValueType marks every union for runtime buffer-overrun checks; the nested Body,
	/// ValueUnion and Record types do not carry that attribute.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	[NativeCppClass]
	[UnsafeValueType]
	internal struct Union1
	{
		[FieldOffset(0)]
		private long value;
		/// <summary>
		/// Body's Size of 24 matches the size of its enclosing union.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size = 24)]
		[NativeCppClass]
		internal struct Body
		{
			private long value;
			[StructLayout(LayoutKind.Explicit, Size = 16)]
			[NativeCppClass]
			internal struct ValueUnion
			{
				[FieldOffset(0)]
				private long value;
				/// <summary>
				/// Record is 16 bytes, the same size as the ValueUnion that declares it, and its
				/// long occupies the first 8 bytes.
				/// </summary>
				[StructLayout(LayoutKind.Sequential, Size = 16)]
				[NativeCppClass]
				internal struct Record
				{
					private long value;
				}
			}
		}
	}
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	[NativeCppClass]
	[UnsafeValueType]
	internal struct Union2
	{
		[FieldOffset(0)]
		private long value;
		[StructLayout(LayoutKind.Sequential, Size = 24)]
		[NativeCppClass]
		internal struct Body
		{
			private long value;
			[StructLayout(LayoutKind.Explicit, Size = 16)]
			[NativeCppClass]
			internal struct ValueUnion
			{
				[FieldOffset(0)]
				private long value;
				[StructLayout(LayoutKind.Sequential, Size = 16)]
				[NativeCppClass]
				internal struct Record
				{
					private long value;
				}
			}
		}
	}
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	[NativeCppClass]
	[UnsafeValueType]
	internal struct Union3
	{
		[FieldOffset(0)]
		private long value;
		[StructLayout(LayoutKind.Sequential, Size = 24)]
		[NativeCppClass]
		internal struct Body
		{
			private long value;
			[StructLayout(LayoutKind.Explicit, Size = 16)]
			[NativeCppClass]
			internal struct ValueUnion
			{
				[FieldOffset(0)]
				private long value;
				[StructLayout(LayoutKind.Sequential, Size = 16)]
				[NativeCppClass]
				internal struct Record
				{
					private long value;
				}
			}
		}
	}
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	[UnsafeValueType]
	[NativeCppClass]
	internal struct Union4
	{
		[FieldOffset(0)]
		private long value;
		[StructLayout(LayoutKind.Sequential, Size = 24)]
		[NativeCppClass]
		internal struct Body
		{
			private long value;
			[StructLayout(LayoutKind.Explicit, Size = 16)]
			[NativeCppClass]
			internal struct ValueUnion
			{
				[FieldOffset(0)]
				private long value;
				[StructLayout(LayoutKind.Sequential, Size = 16)]
				[NativeCppClass]
				internal struct Record
				{
					private long value;
				}
			}
		}
	}
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	[NativeCppClass]
	[UnsafeValueType]
	internal struct Union5
	{
		[FieldOffset(0)]
		private long value;
		[StructLayout(LayoutKind.Sequential, Size = 24)]
		[NativeCppClass]
		internal struct Body
		{
			private long value;
			[StructLayout(LayoutKind.Explicit, Size = 16)]
			[NativeCppClass]
			internal struct ValueUnion
			{
				[FieldOffset(0)]
				private long value;
				[StructLayout(LayoutKind.Sequential, Size = 16)]
				[NativeCppClass]
				internal struct Record
				{
					private long value;
				}
			}
		}
	}
	/// <summary>
	/// This long is the only field of tagVARIANT itself; the nested type declarations add no
	/// storage to the outer struct.
	/// </summary>
	private long value;
}
