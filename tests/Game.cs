using System;
using System.IO;
using SydaTia.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SydaTia.Tests
{
    /// <summary>
    /// Boots the example's scene on a fresh save folder (or a given one, for a restart) and drives it.
    /// </summary>
    public static class Game
    {
        public static string NewSaveFolder()
        {
            return Path.Combine(Path.GetTempPath(), "sydatia-tests", Guid.NewGuid().ToString("N"));
        }

        public static Session Boot(string saveFolder = null)
        {
            Scene.Boot(saveFolder ?? NewSaveFolder());
            return new Session(TextWriter.Null);
        }
    }
}
