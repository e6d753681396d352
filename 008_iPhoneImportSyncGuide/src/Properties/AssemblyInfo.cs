using System.Runtime.CompilerServices;

// Nothing in the repository creates the import steps (their host form is not part of it); the
// tests reach their internal constructors as a friend assembly.
[assembly: InternalsVisibleTo("Tests")]
