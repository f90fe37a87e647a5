using Architect.Enums;
using Architect.FrameworkExtensions;
using System;

namespace Architect.IECLanguageManager
{
	public static class IECVariableHelper
	{
		#region Methods

		/// <summary>
		/// Increments for IECAddress addition. Their memory section has no effect, because + keeps
		/// the left operand's section. Bool and Byte both advance one whole byte, while BitBool
		/// advances one bit.
		/// </summary>
		public static IECAddress BitBool => new IECAddress(IECMemorySectionType.Q, 0, 1);

		public static IECAddress Bool => new IECAddress(IECMemorySectionType.Q, 1, 0);

		public static IECAddress Byte => new IECAddress(IECMemorySectionType.Q, 1, 0);

		public static IECAddress ByteInBits => new IECAddress(IECMemorySectionType.Q, 0, 8);

		public static IECAddress Word => new IECAddress(IECMemorySectionType.Q, 2, 0);

		public static IECAddress WordInBits => new IECAddress(IECMemorySectionType.Q, 0, 16);

		/// <summary>
		/// Rounds up to a byte boundary only when partway through a byte. {4, 0} stays {4, 0}, and
		/// {4, 3} becomes {5, 0}.
		/// </summary>
		public static IECAddress GetNextAvailableByte(IECAddress currentAddress)
		{
			var address = currentAddress;

			if (address.AddressBit > 0)
			{
				address.AddressByte++;
				address.AddressBit = 0;
			}

			return address;
		}

		#endregion Methods
	}
}
