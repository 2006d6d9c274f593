/*
 * Exercises the generic ColumnCollection through MSTest. Each [TestMethod] forwards to a generic
 * helper instantiated with GenericParameterHelper, and each helper builds its own collection, so
 * no state carries from one test to the next. GenericParameterHelper is a class, so every
 * default(T) item the helpers add is null, and the assertions check how null items are stored and
 * found. The tests treat the collection as two parts: virtual columns, reached through AddVirtual,
 * VirtualColumns and negative indexes, and columns added with Add, reached through index 0 upward.
 * They expect Count to cover one part and TotalCount both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;

using DLibCommon;

namespace DLibUnitTests
{
	/// <summary>
	///This is a test class for ColumnCollectionTest and is intended
	///to contain all ColumnCollectionTest Unit Tests
	///</summary>
	[TestClass()]
	public class ColumnCollectionTest
	{
        /// <summary>
        /// Backing field for TestContext, which the MSTest runner assigns before a test runs; no
        /// test here reads it.
        /// </summary>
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
		///A test for ColumnCollection`1 Constructor
		///</summary>
		public void ColumnCollectionConstructorTestHelper<T>()
		{
			// Any exception from the parameterless constructor is turned into a failed assertion
			// that carries the exception message, rather than surfacing as a test error.
			try {
                new ColumnCollection<T>();
			}
			catch (Exception e)
			{
				Assert.Fail("Unable to create a new ColumnCollection: {0}", e.Message);
			}
		}

		/// <summary>
		/// Each public helper is generic but has no attribute, so the runner only reaches it
		/// through a closed [TestMethod] wrapper like this one.
		/// </summary>
		[TestMethod()]
		public void ColumnCollectionConstructorTest()
		{
			ColumnCollectionConstructorTestHelper<GenericParameterHelper>();
		}

		/// <summary>
		///A test for Add
		///</summary>
		public void AddTestHelper<T>()
		{
            ColumnCollection<T> target = new ColumnCollection<T>();
			// For GenericParameterHelper this is null, so the test expects Add to accept a null
			// item and Contains to find it again.
			T data = default(T);
			target.Add(data);
			if(!target.Contains(data))
				Assert.Fail("Adding item failed");
		}

		[TestMethod()]
		public void AddTest()
		{
			AddTestHelper<GenericParameterHelper>();
		}

		/// <summary>
		///A test for AddVirtual
		///</summary>
		public void AddVirtualTestHelper<T>()
		{
            ColumnCollection<T> target = new ColumnCollection<T>();
			T data = default(T);
			target.AddVirtual(data);
			// Contains is expected to see items added through AddVirtual as well as through Add.
			if(!target.Contains(data))
				Assert.Fail("Adding item failed.");
		}

		[TestMethod()]
		public void AddVirtualTest()
		{
			AddVirtualTestHelper<GenericParameterHelper>();
		}

		/// <summary>
		///A test for Clear
		///</summary>
		public void ClearTestHelper<T>()
		{
            ColumnCollection<T> target = new ColumnCollection<T>();
			// Only checks that clearing an empty collection does not throw; there is no assertion
			// on the result.
			target.Clear();
		}

		[TestMethod()]
		public void ClearTest()
		{
			ClearTestHelper<GenericParameterHelper>();
		}

		/// <summary>
		///A test for Contains
		///</summary>
		public void ContainsTestHelper<T>()
		{
            ColumnCollection<T> target = new ColumnCollection<T>();
			T data = default(T);
			target.Add(data);
			bool expected = true;
			bool actual;
			actual = target.Contains(data);
			Assert.AreEqual(expected, actual);
		}

		[TestMethod()]
		public void ContainsTest()
		{
			ContainsTestHelper<GenericParameterHelper>();
		}

		/// <summary>
		///A test for CopyTo
		///</summary>
		public void CopyToTestHelper<T>()
		{
            ColumnCollection<T> target = new ColumnCollection<T>();
			target.Add(default(T));
			T[] array = new T[10];
			int arrayIndex = 0;
			target.CopyTo(array, arrayIndex);
			// The array's own slots also start as null, so this equality holds even if CopyTo
			// writes nothing; it only shows that the call with index 0 and a ten-slot array does
			// not throw.
			Assert.AreEqual(array[0], default(T));
		}

		[TestMethod()]
		public void CopyToTest()
		{
			CopyToTestHelper<GenericParameterHelper>();
		}

		/// <summary>
		///A test for GetEnumerator
		///</summary>
		public void GetEnumeratorTestHelper<T>()
		{
            ColumnCollection<T> target = new ColumnCollection<T>();
			// Asks for an enumerator on an empty collection and expects a non-null object.
			Assert.IsNotNull(target.GetEnumerator());
		}

		[TestMethod()]
		public void GetEnumeratorTest()
		{
			GetEnumeratorTestHelper<GenericParameterHelper>();
		}

		/// <summary>
		///A test for HasIndex
		///</summary>
		public void HasIndexTestHelper<T>()
		{
            ColumnCollection<T> target = new ColumnCollection<T>();
			target.Add(default(T));
			// Adds to the exposed VirtualColumns list directly instead of through AddVirtual, so
			// the HasIndex(-1) check below only passes if the collection reads that same list.
			target.VirtualColumns.Add(default(T));
			Assert.IsTrue(target.HasIndex(0));
			// After one Add and one virtual entry, index 0 addresses the first added column and
			// index -1 the first virtual one.
			Assert.IsTrue(target.HasIndex(-1));
		}

		[TestMethod()]
		public void HasIndexTest()
		{
			HasIndexTestHelper<GenericParameterHelper>();
		}

		/// <summary>
		///A test for IndexOf
		///</summary>
		public void IndexOfTestHelper<T>()
		{
            ColumnCollection<T> target = new ColumnCollection<T>();
			T data = default(T);
			target.Add(data);
			int expected = 0;
			int actual;
			// With a single item added, its position is expected to be 0.
			actual = target.IndexOf(data);
			Assert.AreEqual(expected, actual);
		}

		[TestMethod()]
		public void IndexOfTest()
		{
			IndexOfTestHelper<GenericParameterHelper>();
		}

		/// <summary>
		///A test for Insert
		///</summary>
		public void InsertTestHelper<T>()
		{
            ColumnCollection<T> target = new ColumnCollection<T>();
			target.Add(default(T));
			int index = 0;
			// Inserting at 0 in front of an existing null item leaves two nulls, so Contains stays
			// true either way.
			target.Insert(index, default(T));
			Assert.IsTrue(target.Contains(default(T)));
		}

		[TestMethod()]
		public void InsertTest()
		{
			InsertTestHelper<GenericParameterHelper>();
		}

		/// <summary>
		///A test for Remove
		///</summary>
		public void RemoveTestHelper<T>()
		{
            ColumnCollection<T> target = new ColumnCollection<T>();
			T data = default(T);
			target.Add(data);
			bool expected = true;
			bool actual;
			// Remove is expected to report true when the null item it was asked for is present.
			actual = target.Remove(data);
			Assert.AreEqual(expected, actual);
		}

		[TestMethod()]
		public void RemoveTest()
		{
			RemoveTestHelper<GenericParameterHelper>();
		}

		/// <summary>
		///A test for RemoveAt
		///</summary>
		public void RemoveAtTestHelper<T>()
		{
            ColumnCollection<T> target = new ColumnCollection<T>();
			target.Add(default(T));
			int index = 0;
			target.RemoveAt(index);
			// With the only item removed at index 0, Contains for null must now return false.
			Assert.IsFalse(target.Contains(default(T)));
		}

		[TestMethod()]
		public void RemoveAtTest()
		{
			RemoveAtTestHelper<GenericParameterHelper>();
		}

		/// <summary>
		///A test for System.Collections.IEnumerable.GetEnumerator
		///</summary>
		public void GetEnumeratorTest1Helper<T>()
		{
			// Goes through the non-generic IEnumerable interface so the explicitly implemented
			// GetEnumerator is called.
			System.Collections.IEnumerable target = new ColumnCollection<T>();
			System.Collections.IEnumerator expected = null;
			System.Collections.IEnumerator actual;
			actual = target.GetEnumerator();
			Assert.AreNotEqual(expected, actual);
		}

		/// <summary>
		/// Copies DLib.dll into the test deployment directory before this test runs.
		/// </summary>
		[TestMethod()]
		[DeploymentItem("DLib.dll")]
		public void GetEnumeratorTest1()
		{
			GetEnumeratorTest1Helper<GenericParameterHelper>();
		}

		/// <summary>
		///A test for AbsCount
		///</summary>
		public void AbsCountTestHelper<T>()
		{
            ColumnCollection<T> target = new ColumnCollection<T>();
			target.AddVirtual(default(T));
			target.Add(default(T));
			// Expects AbsCount to equal Count after one virtual and one added column.
			int expected = target.Count;
			int actual;
			actual = target.AbsCount;
			Assert.AreEqual(expected, actual);
		}

		[TestMethod()]
		public void AbsCountTest()
		{
			AbsCountTestHelper<GenericParameterHelper>();
		}

		/// <summary>
		///A test for Count
		///</summary>
		public void CountTestHelper<T>()
		{
            ColumnCollection<T> target = new ColumnCollection<T>();
			target.AddVirtual(default(T));
			target.Add(default(T));
			int actual;
			actual = target.Count;
			// One virtual and one added column give a Count of 1, so Count covers only one of the
			// two parts.
			Assert.AreEqual(1, actual);
		}

		[TestMethod()]
		public void CountTest()
		{
			CountTestHelper<GenericParameterHelper>();
		}

		/// <summary>
		///A test for IsReadOnly
		///</summary>
		public void IsReadOnlyTestHelper<T>()
		{
            ColumnCollection<T> target = new ColumnCollection<T>();
			bool expected = false;
			bool actual;
			actual = target.IsReadOnly;
			Assert.AreEqual(expected, actual);
		}

		[TestMethod()]
		public void IsReadOnlyTest()
		{
			IsReadOnlyTestHelper<GenericParameterHelper>();
		}

		/// <summary>
		///A test for Item
		///</summary>
		public void ItemTestHelper<T>()
		{
            ColumnCollection<T> target = new ColumnCollection<T>();
			target.Add(default(T));
			target.AddVirtual(default(T));
			Assert.AreEqual(expected: default(T), actual: target[0]);
			// Negative indexes reach the virtual part: -1 returns the first virtual column.
			Assert.AreEqual(expected: default(T), actual: target[-1]);
		}

		[TestMethod()]
		public void ItemTest()
		{
			ItemTestHelper<GenericParameterHelper>();
		}

		/// <summary>
		///A test for Min
		///</summary>
		public void MinTestHelper<T>()
		{
            ColumnCollection<T> target = new ColumnCollection<T>();
			target.AddVirtual(default(T));
			target.Add(default(T));
			int actual;
			actual = target.Min;
			// With one virtual column, the lowest valid index is expected to be -1; a second
			// virtual column would then give -2 if Min follows the index scheme used above.
			Assert.AreEqual(-1, actual);
		}

		[TestMethod()]
		public void MinTest()
		{
			MinTestHelper<GenericParameterHelper>();
		}

		/// <summary>
		///A test for StandardColumns
		///</summary>
		public void StandardColumnsTestHelper<T>()
		{
            ColumnCollection<T> target = new ColumnCollection<T>();
			List<T> expected = null;
			List<T> actual;
			// The setter is expected to accept null and the getter to hand back that same null.
			target.StandardColumns = expected;
			actual = target.StandardColumns;
			Assert.AreEqual(expected, actual);
		}

		[TestMethod()]
		public void StandardColumnsTest()
		{
			StandardColumnsTestHelper<GenericParameterHelper>();
		}

		/// <summary>
		///A test for TotalCount
		///</summary>
		public void TotalCountTestHelper<T>()
		{
            ColumnCollection<T> target = new ColumnCollection<T>();
			target.AddVirtual(default(T));
			target.Add(default(T));
            int count = target.TotalCount;
			// One virtual plus one added column gives 2, unlike Count's 1.
			Assert.AreEqual(2, target.TotalCount);
		}

		[TestMethod()]
		public void TotalCountTest()
		{
			TotalCountTestHelper<GenericParameterHelper>();
		}

		/// <summary>
		///A test for VirtualColumns
		///</summary>
		public void VirtualColumnsTestHelper<T>()
		{
            ColumnCollection<T> target = new ColumnCollection<T>();
			List<T> expected = null;
			List<T> actual;
			// Same null round trip as StandardColumns, for the virtual list.
			target.VirtualColumns = expected;
			actual = target.VirtualColumns;
			Assert.AreEqual(expected, actual);
		}

		[TestMethod()]
		public void VirtualColumnsTest()
		{
			VirtualColumnsTestHelper<GenericParameterHelper>();
		}
	}
}
