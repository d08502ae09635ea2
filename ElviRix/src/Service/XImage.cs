/*
 * Declares XImageEventHandler, taking a sender and an AsyncEventArgs.
 */
using ElviRix.Utility;
using System.Windows;

namespace ElviRix.Service
{
    public delegate void XImageEventHandler(object sender, AsyncEventArgs e);
}
