// Stand-in for Homebrew's Foldout attribute, an editor-only grouping of Inspector fields.
using UnityEngine;

namespace Homebrew
{
    public class FoldoutAttribute : PropertyAttribute
    {
        public FoldoutAttribute(string name, bool foldEverything = false) { }
    }
}
