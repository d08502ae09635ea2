/*
 * Shows a platform message box through Guide with a fixed set of button labels and reports the
 * pressed button back as a DialogResult. Show builds the label list from the MessageBoxButtons
 * value. When a callback is given, it packs the button set and callback into a MessageBoxState
 * passed as the async state. DialogCallback ends the dialog and maps the returned button index
 * back through the same label order before invoking the callback. A call made while the Guide is
 * already visible is dropped without showing anything or calling back.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using ElviRix.Font;

namespace ElviRix
{
    /// <summary>
    /// 信息对话框类 
    /// </summary>
    public class MessageBox
    {
        #region Showing functions
        /// <summary>
        /// 显示只有确认按钮的信息对话框 
        /// </summary>
        /// <param name="Text">信息内容</param>
        public static void Show(string Text)
        {
            // Supplies the fixed caption and falls through to the OK-only overload.
            Show(Text, "ElviRix");
        }

        /// <summary>
        /// 显示只有确认按钮的信息对话框 
        /// </summary>
        /// <param name="Text">信息内容</param>
        /// <param name="Caption">信息标题</param>
        public static void Show(string Text, string Caption)
        {
            // No callback is passed, so no state is created and the result is discarded.
            Show(Text, Caption, MessageBoxButtons.OK, null);
        }

        /// <summary>
        /// 显示指定按钮的信息对话框 
        /// </summary>
        /// <param name="Text">信息内容</param>
        /// <param name="Caption">信息标题</param>
        /// <param name="Buttons">指示在消息框上显示哪些按钮</param>
        /// <param name="callback">显示消息框后由该方法进行处理</param>
        public static void Show(string Text, string Caption, MessageBoxButtons Buttons, DialogResultCallback callback)
        {
            System.Collections.Generic.List<string> lstButtons = new System.Collections.Generic.List<string>();            

            // The label order here fixes the index EndShowMessageBox returns, and DialogCallback
            // relies on the same order; for YesNoCancel, 0 is Yes, 1 is No and 2 is Cancel.
            switch (Buttons)
            {
                case MessageBoxButtons.OK:
                    lstButtons.Add("OK");
                    break;
                case MessageBoxButtons.OKCancel:
                    lstButtons.Add("OK");
                    lstButtons.Add("Cancel");
                    break;
                case MessageBoxButtons.AbortRetryIgnore:
                    lstButtons.Add("Abort");
                    lstButtons.Add("Retry");
                    lstButtons.Add("Ignore");
                    break;
                case MessageBoxButtons.YesNoCancel:
                    lstButtons.Add("Yes");
                    lstButtons.Add("No");
                    lstButtons.Add("Cancel");
                    break;
                case MessageBoxButtons.YesNo:
                    lstButtons.Add("Yes");
                    lstButtons.Add("No");
                    break;
                case MessageBoxButtons.RetryCancel:
                    lstButtons.Add("Retry");
                    lstButtons.Add("Cancel");
                    break;
                default:
                    // Any value outside the listed ones throws before a dialog is shown.
                    throw new NotSupportedException("Invalid MessageBoxButtons Types");
            }

            MessageBoxState state = null;
            // With no callback the state stays null, and DialogCallback then only ends the dialog.
            if (callback != null)
                state = new MessageBoxState(Buttons, callback);

            // Locks on the Text instance, so Text must not be null; only callers passing that same
            // string object wait on each other around the visibility check and the show call.
            lock (Text)
            {
                // If the Guide is already showing, the message is skipped and the callback never
                // runs.
                if (!Guide.IsVisible)
                {
                    // Button 0 gets the default focus and the icon is Alert; DialogCallback runs
                    // when the dialog completes.
                    Guide.BeginShowMessageBox(Caption, Text, lstButtons, 0, MessageBoxIcon.Alert, new AsyncCallback(DialogCallback), state);
                }
            }
        }
        /// <summary>
        /// Completion handler for BeginShowMessageBox: it first ends the async call, then maps the
        /// index only when the dialog returned one and a state was attached.
        /// </summary>
        private static void DialogCallback(IAsyncResult asynchronousResult)
        {
            int? returnValue = Guide.EndShowMessageBox(asynchronousResult);

            // If the returnValue is null it means the dialog ended due to the TV turning off or
            // some other unexpected and forced shutdown.
            if (returnValue.HasValue)
            {
                // Null when Show was called without a callback.
                MessageBoxState state = asynchronousResult.AsyncState as MessageBoxState;
                if (state != null)
                {
                    DialogResult result = DialogResult.None;
                    // Each case inverts the label order from Show: index 0 is the first label, and
                    // any index past the named ones falls to the last label, e.g. 2 in
                    // AbortRetryIgnore gives Ignore.
                    switch (state.Buttons)
                    {
                        case MessageBoxButtons.OK:
                            result = DialogResult.OK;
                            break;
                        case MessageBoxButtons.OKCancel:
                            if (returnValue == 0)
                                result = DialogResult.OK;
                            else
                                result = DialogResult.Cancel;                            
                            break;
                        case MessageBoxButtons.AbortRetryIgnore:
                            if (returnValue == 0)
                                result = DialogResult.Abort;
                            else if (returnValue == 1)
                                result = DialogResult.Retry;
                            else
                                result = DialogResult.Ignore;
                            break;
                        case MessageBoxButtons.YesNoCancel:
                            if (returnValue == 0)
                                result = DialogResult.Yes;
                            else if (returnValue == 1)
                                result = DialogResult.No;
                            else
                                result = DialogResult.Cancel;
                            break;
                        case MessageBoxButtons.YesNo:
                            if (returnValue == 0)
                                result = DialogResult.Yes;
                            else
                                result = DialogResult.No;
                            break;
                        case MessageBoxButtons.RetryCancel:
                            if (returnValue == 0)
                                result = DialogResult.Retry;
                            else
                                result = DialogResult.Cancel;
                            break;
                        default:
                            result = DialogResult.None;
                            break;
                    }
                    // Always true for a state built by Show, which creates one only for a non-null
                    // callback.
                    if (state.Callback != null)
                        state.Callback(result);
                }
            }
        }
        #endregion

        /// <summary>
        /// 定义调用对象
        /// </summary>
        /// <param name="result">Message Box结果</param>
        public delegate void DialogResultCallback(DialogResult result);
        /// <summary>
        /// Message Box实体
        /// </summary>
        protected class MessageBoxState
        {
            /// <summary>
            /// 创建MessageBoxState实体实例
            /// </summary>
            /// <param name="buttons">Message Box按钮</param>
            /// <param name="callback">Message Box调用方法</param>
            internal MessageBoxState(MessageBoxButtons buttons, DialogResultCallback callback)
            {
                // Keeps the button set so DialogCallback can turn the returned index back into a
                // DialogResult for this callback.
                Buttons = buttons;
                Callback = callback;
            }
            /// <summary>
            /// Message Box按钮
            /// </summary>
            public MessageBoxButtons Buttons { get; protected set; }
            /// <summary>
            /// Message Box调用方法
            /// </summary>
            public DialogResultCallback Callback { get; protected set; }
        }
    }
}
