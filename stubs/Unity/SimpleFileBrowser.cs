// Stand-in for the SimpleFileBrowser Unity asset: src/ imports its namespace and calls nothing of it.
namespace SimpleFileBrowser { }
