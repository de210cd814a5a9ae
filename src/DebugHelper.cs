/*
 * Builds a readable call chain for whoever calls GetStackTraceModelName. It walks the current
 * stack outward from the caller and joins the frames as file:line.method() with arrows, putting
 * the outermost caller first.
 */
using System.Diagnostics;

public class DebugHelper
{
    /// <summary>
    /// 查看调用这个方法的类型
    /// </summary>
    /// <returns></returns>
    public static string GetStackTraceModelName()
    {
        StackTrace st = new StackTrace();
        StackFrame[] sfs = st.GetFrames();
        string exceptFuncs = "ResponseWrite,ResponseWriteError,";
        string fullName = string.Empty;
        string funcName = string.Empty;
        string file = string.Empty;
        // Index 0 is this method's own frame, so the walk starts at 1. Each kept frame is put in
        // front of the text so far, so the outermost caller ends up first.
        for (int i = 1; i < sfs.Length; ++i)
        {
            // An IL offset of -1 means the frame has no usable IL position, so the walk stops
            // there.
            if (-1 == sfs[i].GetILOffset())
            {
                break;
            }
            file = sfs[i].GetFileName();
            funcName = sfs[i].GetMethod().Name;
            // Contains is a substring test on the comma list, so any method name found inside that
            // list is also skipped.
            if (!exceptFuncs.Contains(funcName))
                fullName = string.Format("{0}:{1}.{2}()", file, sfs[i].GetFileLineNumber(), funcName)
                    + "->" + fullName;
        }

        // The innermost entry is added first and leaves a trailing "->", which this trim removes.
        return fullName.TrimEnd('-', '>');

    }
}
