/*
 * Declares the AsyncEventHandler delegate, taking a sender and an AsyncEventArgs.
 */
namespace ElviRix.Features
{
	public delegate void AsyncEventHandler(object sender, AsyncEventArgs e);
}
