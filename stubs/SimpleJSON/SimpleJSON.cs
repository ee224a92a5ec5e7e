// Stand-in for SimpleJSON: the first commit only imports the namespace.
namespace SimpleJSON { public class JSONNode { } }
