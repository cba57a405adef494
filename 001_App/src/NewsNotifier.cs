/*
 * Keeps two callback lists, one for product-news batches and one for text messages, and starts a
 * background task that holds a reference back to this notifier. Each add or remove builds a new
 * delegate and stores it only if the field has not changed in the meantime, and retries otherwise,
 * so concurrent registrations are not lost.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ControlCenter.APIClient;

internal sealed partial class NewsNotifier
{
	public delegate void ProductNewsHandler(List<ProductNews> obj);

	public delegate void MessageHandler(string msg);

	private ProductNewsHandler newsHandlers;

	private MessageHandler messageHandlers;

	private bool isRunning;

	private readonly ComponentHost host;

	public NewsNotifier(ComponentHost host)
	{
		this.host = host;
	}

	public void AddNewsHandler(ProductNewsHandler handler)
	{
		// If another thread changed the field after it was read, CompareExchange returns the newer
		// value and the loop tries again against it.
		ProductNewsHandler current = newsHandlers;
		ProductNewsHandler expected;
		do
		{
			expected = current;
			ProductNewsHandler combined = (ProductNewsHandler)Delegate.Combine(expected, handler);
			current = Interlocked.CompareExchange(ref newsHandlers, combined, expected);
		}
		while (current != expected);
	}

	public void RemoveNewsHandler(ProductNewsHandler handler)
	{
		ProductNewsHandler current = newsHandlers;
		ProductNewsHandler expected;
		do
		{
			expected = current;
			// Delegate.Remove gives null once the last handler is removed, and leaves the list
			// unchanged if the handler was never added.
			ProductNewsHandler remaining = (ProductNewsHandler)Delegate.Remove(expected, handler);
			current = Interlocked.CompareExchange(ref newsHandlers, remaining, expected);
		}
		while (current != expected);
	}

	public void AddMessageHandler(MessageHandler handler)
	{
		MessageHandler current = messageHandlers;
		MessageHandler expected;
		do
		{
			expected = current;
			MessageHandler combined = (MessageHandler)Delegate.Combine(expected, handler);
			current = Interlocked.CompareExchange(ref messageHandlers, combined, expected);
		}
		while (current != expected);
	}

	public void RemoveMessageHandler(MessageHandler handler)
	{
		MessageHandler current = messageHandlers;
		MessageHandler expected;
		do
		{
			expected = current;
			MessageHandler remaining = (MessageHandler)Delegate.Remove(expected, handler);
			current = Interlocked.CompareExchange(ref messageHandlers, remaining, expected);
		}
		while (current != expected);
	}

	public void StartWorker()
	{
		WorkerState state = new WorkerState();
		state.Owner = this;
		state.Text = ResourceStrings.blv(739814582);
		// LongRunning asks for a dedicated thread; the returned task is discarded and cannot be
		// cancelled through a token.
		Task.Factory.StartNew(new Action(state.Run), CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
	}

	private sealed partial class WorkerState
	{
		/// <summary>
		/// Lets the worker reach the notifier that started it.
		/// </summary>
		public NewsNotifier Owner;

		public string Text;
	}
}
