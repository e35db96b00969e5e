/*
 * Describes a 24-byte native layout containing five nested 24-byte explicit-layout unions, Union1
 * through Union5, all built the same way. Each union puts a long at offset 0 and nests a 24-byte
 * sequential Body, which in turn nests a 16-byte explicit ValueUnion. Every byte count here comes
 * from StructLayout.Size, not from the fields declared.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Expando;
using System.Runtime.Versioning;

[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct tagPROPVARIANT
{
	/// <summary>
	/// Explicit layout with Size 24 places each field where its FieldOffset says, and
	/// UnsafeValueType asks the runtime to apply buffer-overrun checks to this type.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	[UnsafeValueType]
	[NativeCppClass]
	internal struct Union1
	{
		[FieldOffset(0)]
		private long value;
		/// <summary>
		/// Body occupies 24 bytes but declares only one 8-byte long, so Size alone reserves the
		/// other 16 bytes.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size = 24)]
		[NativeCppClass]
		internal struct Body
		{
			private long value;
			/// <summary>
			/// ValueUnion is 16 bytes with its long at offset 0; in explicit layout, any further
			/// field placed at offset 0 would overlap that long.
			/// </summary>
			[StructLayout(LayoutKind.Explicit, Size = 16)]
			[NativeCppClass]
			internal struct ValueUnion
			{
				[FieldOffset(0)]
				private long value;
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
			}
		}
	}
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	[UnsafeValueType]
	[NativeCppClass]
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
			}
		}
	}
	[StructLayout(LayoutKind.Explicit, Size = 24)]
	[NativeCppClass]
	[UnsafeValueType]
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
			}
		}
	}
	private long value;
}
