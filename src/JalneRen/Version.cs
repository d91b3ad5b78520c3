/*
 * Holds the game's version string and build number as constants.
 */
using UnityEngine;

namespace JalneRen
{
    public class Version
    {
        public const string versionNr = "1.7.3";
        public const int buildNr = 34;
    }
}
