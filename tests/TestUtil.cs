/*
 * Reflection helpers let the tests call a form's private handlers, read and write its private
 * fields, pump the message loop while waiting, compare colours loosely and answer open dialogs in
 * the user's place. Call, Get and Set find members by name at run time, so a renamed member fails
 * only when the test runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// WinFormsのフォームは1つずつ作って動かすので、テストは並列に走らせない。
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MILANOR.Tests
{
    /// <summary>
    /// フォームの非公開のハンドラやフィールドを、利用者の操作と同じように呼ぶための補助。
    /// </summary>
    static class TestUtil
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Target may be a Type to reach a static method, in which case null is passed as the
        /// instance. An exception thrown inside the method is rethrown as itself with its stack
        /// kept, so tests see the real error rather than the reflection wrapper.
        /// </summary>
        public static object Call(object target, string method, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            try
            {
                return type.GetMethod(method, All).Invoke(target is Type ? null : target, args);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        public static T Get<T>(object target, string field)
        {
            Type type = target.GetType();
            FieldInfo f = null;
            // Walks up the base types because GetField on a derived type does not return a private
            // field of its base class; if no field matches, falls back to a property of that name.
            for (; f == null && type != null; type = type.BaseType) f = type.GetField(field, All);
            if (f != null) return (T)f.GetValue(target);
            return (T)target.GetType().GetProperty(field, All).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            // Unlike Get, this looks only at the object's own type, so the field must be declared
            // there.
            target.GetType().GetField(field, All).SetValue(target, value);
        }

        /// <summary>
        /// 条件が満たされるまで（最大timeoutミリ秒）メッセージを処理しながら待ちます。
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int timeout = 5000)
        {
            // The condition is checked before each wait, so a condition that is already true
            // returns at once; between checks the message queue is pumped and the thread sleeps 10
            // ms.
            DateTime end = DateTime.Now.AddMilliseconds(timeout);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>
        /// JPEGの誤差の内で同じ色か。
        /// </summary>
        public static bool Near(System.Drawing.Color a, System.Drawing.Color b)
        {
            // Sums the channel differences: (10,10,10) against (13,12,11) gives 3 + 2 + 1 = 6,
            // which is under 8, so the colours count as near.
            return Math.Abs(a.R - b.R) + Math.Abs(a.G - b.G) + Math.Abs(a.B - b.B) < 8;
        }
    
        /// <summary>
        /// 開いているメッセージボックスに answer で答え（その文を boxes に入れる）、owner のファイルダイアログ
        /// （saveFileDialog1 / openFileDialog1）が開いていれば fileAnswer の名前を入れて閉じます。利用者の代わり。
        /// </summary>
        public static void AnswerDialogs(Form owner, List<string> boxes, DialogResult answer, ref string fileAnswer)
        {
            // Copied to a list first, since answering a box closes it and changes OpenForms during
            // the loop.
            foreach (Form d in Application.OpenForms.Cast<Form>().Where(x => x.GetType().Name == "MessageBoxForm").ToList())
            {
                boxes.Add(Get<string>(d, "msgbox_text"));
                d.DialogResult = answer;
            }
            if (owner == null || fileAnswer == null) return;
            foreach (FileDialog fd in new FileDialog[] { Get<SaveFileDialog>(owner, "saveFileDialog1"), Get<OpenFileDialog>(owner, "openFileDialog1") })
            {
                ComboBox name = Get<ComboBox>(fd, "fileNameComboBox");
                // A dialog whose name box is not in a visible form is not open, and it is skipped.
                if (name.FindForm() == null || !name.FindForm().Visible) continue;
                name.Text = fileAnswer;
                // Cleared after use, so only one dialog receives the name and the caller learns
                // through ref that it was used.
                fileAnswer = null;
                Get<Button>(fd, "openSaveButton").PerformClick();
            }
        }
    }
}
