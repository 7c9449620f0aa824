/*
 * Wraps one line of a cash flow matrix and moves the native cursor onto that line as soon as it is
 * built. It shares the parent matrix's cached line number, so a wrapper for the line already
 * current makes no native call.
 */
namespace TValue6Engine2
{
    using System;

    public class TVCashFlowLine
    {
        private TVCashFlowMatrix ParentCashFlowMatrix;
        private int DocumentHandle;
        private int LineNumber;
        private bool IsNewLineAllowed;

        internal TVCashFlowLine(TVCashFlowMatrix cashFlowMatrix, int documentHandle, int lineNumber, bool isNewLineAllowed)
        {
            ParentCashFlowMatrix = cashFlowMatrix;
            DocumentHandle = documentHandle;
            LineNumber = lineNumber;
            IsNewLineAllowed = isNewLineAllowed;
            SetLineNumber();
        }

        private void SetLineNumber()
        {
            bool isLineDifferent = (ParentCashFlowMatrix.CurrentLineNumber != LineNumber);

            if (isLineDifferent)
            {
                // A nonzero native result throws before the cache is touched, so the cache keeps
                // the last good line.
                if (MarshalManager.CFM_SetLine(DocumentHandle, LineNumber, IsNewLineAllowed) != 0)
                {
                    throw new Exception(string.Format("SetLineNumber, invalid line number {0}", LineNumber));
                }

                ParentCashFlowMatrix.CurrentLineNumber = LineNumber;
            }
        }
    }
}
