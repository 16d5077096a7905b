/*
 * Turns a TestResults tree into JUnit-style XML text. xml walks the tree depth-first from the
 * root: test case nodes become testcase elements, and every other node becomes a testsuite element
 * whose children are written in order inside it. Input that is not a TestResults yields null.
 */
namespace UnitTestMonitor {
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Collections;

    public class JUnitXmlOutputter : IXmlOutputter {
        public JUnitXmlOutputter() {
            // intentionally left blank
        }

        public string xml(object inpObject) {
            if (!(inpObject is TestResults)) { return null; }
            
            StringBuilder builder = new StringBuilder();
            XmlTextWriter writer = new XmlTextWriter(new StringWriter(builder));
            TestNode root = (inpObject as TestResults).root;
            walkTestResultNode(root, writer);
            return builder.ToString();
        }

        private void walkTestResultNode(TestNode testNode, XmlWriter writer) {
            if (testNode is TestCaseNode) {
                writer.WriteStartElement("testcase");
                writer.WriteAttributeString("name", testNode.name);
                // A failed case gets a failure element, with the node's description as its message
                // when one is set.
                if (! testNode.status) {
                    writer.WriteStartElement("failure");
                    writer.WriteAttributeString("type", "Failure");
                    if (testNode.description != null) {
                        writer.WriteAttributeString("message", testNode.description);
                    }
                    // Text is written only when the case has exactly one child that itself has
                    // exactly one child; that grandchild's description goes into the failure as
                    // CDATA, and any other shape leaves the failure without text.
                    if (testNode.numberOfChildren == 1) {
                        ArrayList children = testNode.children;
                        TestNode child = children[0] as TestNode;
                        if (child.numberOfChildren == 1) {
                            TestNode grandchild = child.children[0] as TestNode;
                            writer.WriteCData(grandchild.description);
                        }
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            else {
                writer.WriteStartElement("testsuite");
                writer.WriteAttributeString("name", testNode.name);
                foreach(TestNode subnode in testNode.children) {
                    walkTestResultNode(subnode, writer);
                }
                writer.WriteEndElement();
            }
        }
    }
}
