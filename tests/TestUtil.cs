using System;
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
            for (; f == null && type != null; type = type.BaseType) f = type.GetField(field, All);
            if (f != null) return (T)f.GetValue(target);
            return (T)target.GetType().GetProperty(field, All).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, All).SetValue(target, value);
        }

        /// <summary>
        /// 条件が満たされるまで（最大timeoutミリ秒）メッセージを処理しながら待ちます。
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int timeout = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeout);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return true;
        }
    }
}
