/*
 * Holds one LayoutManager that callers can read and replace, so every user of the same holder sees
 * a swapped manager.
 */
using Dalvelix.AnyUnit.CodeGenerator;

namespace UnitTestMonitor {
    public class LayoutManagerHolder {
        private LayoutManager m_manager;

        public LayoutManagerHolder(string rootLayoutDir, string[] localLayoutDirs) {
            m_manager = new LayoutManager(rootLayoutDir, localLayoutDirs);
        }

        public LayoutManager manager {
            get { return m_manager; }
            set { m_manager = value; }
        }
    }
}
