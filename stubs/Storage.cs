// Stands in for the XNA Framework 3.1's storage, which does not run here: the title location is
// the game's own folder.
using System;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageContainer
    {
        public static string TitleLocation { get { return AppContext.BaseDirectory; } }
    }
}
