/*
 * Runs each action passed to Run on one background STA thread in the order queued, so forms,
 * timers and Teigha calls stay on one thread across tests, and parallel test runs are disabled for
 * the assembly. Run posts an action, waits up to three minutes and rethrows its error. Answer
 * installs one polling timer that offers each newly visible form to the head of the static Answers
 * queue and adds message-box text to Messages, which Ui itself never clears. The remaining helpers
 * reach into controls by reflection, simulate a drag and supply the sample document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RENSANOR.Tests
{
    /// <summary>
    /// 测试辅助：在同一个界面线程上运行测试，用定时器回答弹出的模态对话框，搭建示例文档。
    /// </summary>
    static class Ui
    {
        private static readonly Thread m_thread;
        private static readonly BlockingQueue m_queue = new BlockingQueue();

        static Ui()
        {
            // 用户数据放到临时目录
            string strHome = Path.Combine(Path.GetTempPath(), "rensanor-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strHome);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", strHome);
            // The worker loop never ends; IsBackground lets the process exit while it waits. STA
            // is set before Start because WinForms drag-and-drop and common dialogs need a
            // single-threaded apartment.
            m_thread = new Thread(() => { while (true) { m_queue.Take()(); } }) { IsBackground = true };
            m_thread.SetApartmentState(ApartmentState.STA);
            m_thread.Start();
        }

        /// <summary>
        /// 在界面线程上运行，出错时原样抛出。
        /// </summary>
        public static void Run(Action action)
        {
            Exception error = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                // Run must not be called from an action already on this thread: the inner action
                // would queue behind the outer one, and only the three-minute timeout would end
                // the wait.
                m_queue.Add(() =>
                {
                    // Clearing Answers in finally keeps answers a test did not use from handling
                    // the next test's forms.
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { Answers.Clear(); done.Set(); }
                });
                // On timeout the action keeps running on the UI thread, and later Runs queue
                // behind it.
                if (!done.WaitOne(TimeSpan.FromMinutes(3))) { throw new TimeoutException("界面测试超时"); }
            }
            // Wrapping keeps the original exception, with its UI-thread stack trace, as
            // InnerException.
            if (error != null) { throw new Exception(error.Message, error); }
        }

        /// <summary>
        /// 依次回答之后弹出的窗体：每出现一个新的可见窗体，取下一个回答处理它（回答返回false时跳过该窗体）。
        /// </summary>
        public static readonly Queue<Func<Form, bool>> Answers = new Queue<Func<Form, bool>>();

        /// <summary>回答过程中看到的消息框文字。</summary>
        public static readonly List<string> Messages = new List<string>();

        /// <summary>
        /// A form is marked seen once it is offered to an answer, even if the answer declined it,
        /// so each form is tried only once; a form that appears while Answers is empty is not
        /// marked and can be answered later.
        /// </summary>
        private static readonly HashSet<Form> m_seen = new HashSet<Form>();
        /// <summary>
        /// Created on the first Answer call and never replaced, so that call must happen on the UI
        /// thread, where the timer's ticks are delivered.
        /// </summary>
        private static System.Windows.Forms.Timer m_timer;

        public static void Answer(params Func<Form, bool>[] answers)
        {
            foreach (var a in answers) { Answers.Enqueue(a); }
            if (m_timer == null)
            {
                m_timer = new System.Windows.Forms.Timer { Interval = 100 };
                m_timer.Tick += (s, e) =>
                {
                    // The most recently opened visible form not yet seen is taken, so a dialog
                    // opened over the main form is handled first.
                    Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !m_seen.Contains(f));
                    if (form == null || Answers.Count == 0) { return; }
                    if (form.GetType().Name == "MessageBoxForm") { Messages.Add(Controls<Label>(form).Select(l => l.Text).FirstOrDefault() ?? GetMessage(form)); }
                    // An answer that returns false stays at the head of the queue for the next new
                    // form.
                    if (Answers.Peek()(form)) { Answers.Dequeue(); }
                    m_seen.Add(form);
                };
                m_timer.Start();
            }
        }

        private static string GetMessage(Form form)
        {
            var field = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return field == null ? form.Text : (string)field.GetValue(form);
        }

        /// <summary>按下窗体上文字为strText的按钮。</summary>
        public static Func<Form, bool> Click(string strText)
        {
            return f =>
            {
                Button btn = Controls<Button>(f).FirstOrDefault(b => b.Text == strText);
                if (btn == null) { return false; }
                btn.PerformClick();
                return true;
            };
        }

        /// <summary>在文件对话框中选择文件。</summary>
        public static Func<Form, bool> ChooseFile(string strPath)
        {
            return f =>
            {
                List<ComboBox> lstCombo = Controls<ComboBox>(f).ToList();
                // A form counts as a file dialog only if it has at least two combo boxes and an
                // Open button; the path goes into the second combo box in the depth-first order of
                // Controls.
                if (lstCombo.Count < 2 || !Controls<Button>(f).Any(b => b.Text == "Open")) { return false; }
                lstCombo[1].Text = strPath;
                Controls<Button>(f).First(b => b.Text == "Open").PerformClick();
                return true;
            };
        }

        /// <summary>在窗体上做任意操作。</summary>
        public static Func<Form, bool> On<T>(Action<T> action) where T : Form
        {
            return f =>
            {
                if (!(f is T)) { return false; }
                action((T)f);
                return true;
            };
        }

        public static IEnumerable<T> Controls<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T) { yield return (T)c; }
                foreach (T k in Controls<T>(c)) { yield return k; }
            }
        }

        public static T Field<T>(object obj, string strName)
        {
            // Only fields visible on the runtime type are searched, so a private field of a base
            // class is not found; an unknown name makes GetField return null and the call throw.
            return (T)obj.GetType().GetField(strName, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).GetValue(obj);
        }

        /// <summary>调用控件受保护的On...方法，引发其事件。</summary>
        public static void Raise(Control control, string strMethod, EventArgs e)
        {
            control.GetType().GetMethod(strMethod, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
        }

        /// <summary>把第nSheet张图纸从图纸列表拖到第nFloor个楼层上。</summary>
        public static void Drag(DWG2RevitLevelConfigForm form, int nSheet, int nFloor)
        {
            ListView lvwSheets = Ui.Field<ListView>(form, "lvwDrawingList");
            ListView lvwFloors = Ui.Field<ListView>(form, "lvwFloorAndDrawing");
            lvwSheets.Items[nSheet].Selected = true;
            Type type = typeof(DWG2RevitLevelConfigForm).GetNestedType("DragDropItemData", BindingFlags.NonPublic);
            Rectangle rec = lvwFloors.Items[nFloor].Bounds;
            Point pnt = lvwFloors.PointToScreen(new Point(rec.Left + rec.Width / 2, rec.Top + rec.Height / 2));
            // The data is an instance of the form's private nested DragDropItemData, built from
            // the sheet item and stored under type.ToString(); the event position is the centre of
            // the target floor row in screen coordinates.
            DragEventArgs e = new DragEventArgs(new DataObject(type.ToString(), Activator.CreateInstance(type, lvwSheets.Items[nSheet])), 0, pnt.X, pnt.Y, DragDropEffects.Move, DragDropEffects.None);
            Raise(lvwFloors, "OnDragOver", e);
            Assert.Equal(DragDropEffects.Move, e.Effect);
            Raise(lvwFloors, "OnDragDrop", e);
        }

        /// <summary>处理界面消息直到条件成立。</summary>
        public static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(30);
            // Returns after 30 seconds even if the condition never held, so callers must check the
            // outcome themselves.
            while (!condition() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(20); }
        }

        /// <summary>
        /// 示例宿主搭建的文档（example/Program.cs）。
        /// </summary>
        public static ExternalCommandData NewDocument()
        {
            return RevitHost.Program.NewDocument();
        }

        public static string SamplePath
        {
            get { return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(Ui).Assembly.Location), "../../../../example/sample.dwg")); }
        }

        /// <summary>
        /// Add pulses under the lock and Take waits in a loop under the same lock, so the UI thread
        /// sleeps while nothing is queued and actions run in the order added.
        /// </summary>
        private class BlockingQueue
        {
            private readonly Queue<Action> m_items = new Queue<Action>();

            public void Add(Action a)
            {
                lock (m_items) { m_items.Enqueue(a); Monitor.Pulse(m_items); }
            }

            public Action Take()
            {
                lock (m_items)
                {
                    while (m_items.Count == 0) { Monitor.Wait(m_items); }
                    return m_items.Dequeue();
                }
            }
        }
    }
}
