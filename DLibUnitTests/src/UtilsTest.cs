using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using DLibCommon;

namespace DLibUnitTests
{
	/// <summary>
	///This is a test class for UtilsTest and is intended
	///to contain all UtilsTest Unit Tests
	///</summary>
	[TestClass()]
	public class UtilsTest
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
		///A test for ValueInRange
		///</summary>
		[TestMethod()]
		public void ValueInRangeTest()
		{
            // Fixed seed 0 makes the 100 draws repeat on every run, so a failure can be
            // reproduced. a is not kept below b, so pairs where a > b are also checked and must
            // give false.
            Random random = new Random(0);
            for(int i = 0; i < 100; i++) {
                int rnd = random.Next();
                int a = random.Next();
                int b = random.Next();
                // Both bounds are inclusive: rnd equal to a or b counts as in range.
                bool expected = (rnd >= a) && (rnd <= b);
                bool actual;
                actual = Utils.ValueInRange(rnd, a, b);
                Assert.AreEqual(expected, actual);
            }
		}

        /// <summary>
        /// Empty body, so UncompressObjTest passes without checking anything.
        /// </summary>
        public void UncompressObjTestHelper<T>() 
        {
        }

		/// <summary>
		///A test for UncompressObj
		///</summary>
		[TestMethod()]
		public void UncompressObjTest()
		{
            UncompressObjTestHelper<GenericParameterHelper>();
		}

		public void CompressObjTestHelper<T>() where T : TestObject, new()
		{
			T obj = new T();
            byte[] data = Utils.CompressObj(obj);
            // Only the length is checked, so any non-empty output passes; there is no round trip
            // through decompression.
            Assert.IsTrue(data.Length > 0);
		}

		/// <summary>
		///A test for CompressObj
		///</summary>
		[TestMethod()]
		public void CompressObjTest()
		{
			CompressObjTestHelper<TestObject>();
		}
	}
}
