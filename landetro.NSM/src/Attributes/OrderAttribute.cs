/*
 * Defines an attribute carrying a reverse-sort flag that defaults to true.
 */
namespace landetro.NSM.Attributes {

    public class OrderAttribute : System.Attribute {

        public bool ReverseSort{ get; private set; }

        public OrderAttribute(bool reverseSort = true) {
            ReverseSort = reverseSort;
        }
    }
}
