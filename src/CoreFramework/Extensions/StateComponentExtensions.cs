using CoreFramework;

/// <summary>
/// Null-safe state change of a StateComponent
/// </summary>
public static class StateComponentExtensions
{
	public static void SafeState(this StateComponent component, string state)
	{
		if (component != null)
		{
			component.SetState(state);
		}
	}
}
