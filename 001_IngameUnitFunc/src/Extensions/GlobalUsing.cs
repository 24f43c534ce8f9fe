// The game's extension methods are called from files with and without "using Extensions;", so the
// namespace is imported for every file of the game.
global using Extensions;
