using Xunit;

// One test at a time: the stand-in IDE sessions share the registry, the add-in's folder and the
// WinForms application (its open forms, which the sessions answer and close).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
