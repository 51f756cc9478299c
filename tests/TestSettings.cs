using Xunit;

// The WinForms tests share Mono's one UI state and the libraries share process-wide singletons
// (log service, Locale): the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
