/*
 * Serializable object with one string field, compressed by the UtilsTest tests.
 */
using System.Runtime.Serialization.Formatters.Binary;

namespace DLibUnitTests {
    [System.Serializable]
    public class TestObject {
        public string StrProp;
        
    } // public class
} // namespace
