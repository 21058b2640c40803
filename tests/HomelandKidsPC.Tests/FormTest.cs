// Forms share one UI thread's message loop under Mono, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HomelandKidsPC.Tests;

/// <summary>
/// Reaches the forms' private members, which the tests may not change, and closes message boxes.
/// </summary>
internal static class FormTest
{
    public static T Get<T>(object target, string field) =>
        (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(target);

    public static object Call(Type type, string method, params object[] args) =>
        type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance)!.Invoke(null, args);

    /// <summary>
    /// Runs an action that may show message boxes, closes each one from a timer (Application.OpenForms
    /// holds them under Mono) and returns their count, since a box blocks until it closes.
    /// </summary>
    public static int MessageBoxes(Action action)
    {
        var closed = 0;
        var before = Application.OpenForms.Cast<Form>().ToList();
        using var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (_, _) =>
        {
            foreach (var box in Application.OpenForms.Cast<Form>().Except(before).ToList())
            {
                box.Close();
                closed++;
            }
        };
        timer.Start();
        action();
        timer.Stop();
        return closed;
    }
}
