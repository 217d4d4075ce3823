using Xunit;

// Each game start redirects the console (Debug.Log) and the Unity stand-in keeps one world: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
