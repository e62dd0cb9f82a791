/*
 * A thin subclass of kfw.panel.MainPanel that fixes constructor defaults: a maximum length of 14
 * when none is given, and 2 and null for the last two base arguments. Both Show overloads delegate
 * unchanged.
 */
using java.lang;
using kairo.unity.ui;

namespace panel {
    public class MainPanel : kfw.panel.MainPanel {
        public MainPanel() : base() {
        }

        public MainPanel(string label, string defaultText) : base(label, defaultText, 14, 2, null) {
        }

        public MainPanel(string label, string defaultText, int maxLength) : base(label, defaultText, maxLength, 2, null) {
        }

        public override string Show(Canvas canvas) {
            return base.Show(canvas);
        }

        public override void Show(Canvas canvas, OnFinishMethod onFinishMethod) {
            base.Show(canvas, onFinishMethod);
        }
    }
}
