using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;

using DLibCommon;

namespace DLibUnitTests
{
	/// <summary>
	///This is a test class for TypeUtilsTest and is intended
	///to contain all TypeUtilsTest Unit Tests
	///</summary>
	[TestClass()]
	public class TypeUtilsTest
	{
		private TestContext testContextInstance;

		/// <summary>
		///Gets or sets the test context which provides
		///information about and functionality for the current test run.
		///</summary>
		public TestContext TestContext
		{
			get
			{
				return testContextInstance;
			}
			set
			{
				testContextInstance = value;
			}
		}

		/// <summary>
		///A test for IsInteger
		///</summary>
		[TestMethod()]
		public void IsIntegerTest()
		{
		}

		/// <summary>
		///A test for IsReal
		///</summary>
		[TestMethod()]
		public void IsRealTest()
		{
			Assert.IsFalse(TypeUtils.IsReal(TypeCode.Byte));
			Assert.IsFalse(TypeUtils.IsReal(TypeCode.DateTime));
			Assert.IsFalse(TypeUtils.IsReal(TypeCode.String));
			Assert.IsFalse(TypeUtils.IsReal(TypeCode.Int16));
			Assert.IsFalse(TypeUtils.IsReal(TypeCode.UInt16));
			Assert.IsFalse(TypeUtils.IsReal(TypeCode.Int32));
			Assert.IsFalse(TypeUtils.IsReal(TypeCode.UInt32));
			Assert.IsFalse(TypeUtils.IsReal(TypeCode.Int64));
			Assert.IsFalse(TypeUtils.IsReal(TypeCode.UInt64));
			// Double is the only code here expected to count as real; the other codes listed,
			// including DateTime and String, must give false.
			Assert.IsTrue(TypeUtils.IsReal(TypeCode.Double));
		}

		/// <summary>
		///A test for ToInteger
		///</summary>
		[TestMethod()]
		public void ToIntegerTest()
		{
		}

		/// <summary>
		///A test for ToReal
		///</summary>
		[TestMethod()]
		public void ToRealTest()
		{
		}
	}
}
