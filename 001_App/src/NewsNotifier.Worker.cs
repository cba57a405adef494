using System.Collections.Generic;
using ControlCenter.APIClient;

internal sealed partial class NewsNotifier
{
	private sealed partial class WorkerState
	{
		/// <summary>
		/// Reads the news list at Text from the web API: the list goes to the news handlers, a refusal's
		/// text to the message handlers.
		/// </summary>
		internal void Run()
		{
			ValidationResult<List<ProductNews>> result = Owner.host.Get<List<ProductNews>>(Text);
			if (result.IsValid())
			{
				Owner.newsHandlers?.Invoke(result.GetValue());
				return;
			}
			Owner.messageHandlers?.Invoke(result.ErrorMessage);
		}
	}
}
