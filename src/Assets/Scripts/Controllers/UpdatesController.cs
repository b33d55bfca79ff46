using PelteTo;

// model updates (skeleton: the model updates issue fills it in)
public class UpdatesController : Controller
{
	public enum UpdateState { Start, Checking, Downloading, Finished }

	private static UpdatesController _use;

	public UpdateState currentState;

	public static UpdatesController use
	{
		get {
			if (!_use)
			{
				if (rootGO == null) return null;
				_use = rootGO.AddComponent<UpdatesController>();
			}
			return _use;
		}
	}

	private void Awake()
	{
		_use = this;
	}

	public string GetCurrentFeedback() { return string.Empty; }
	public void CheckForUpdates() { }
	public void DownloadUpdates() { }
	public void CancelUpdates() { }
}
