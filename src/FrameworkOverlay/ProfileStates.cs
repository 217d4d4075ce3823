/*
 * String names for profile states, plus a list of the states grouped as server tags.
 */
using System.Collections.Generic;

namespace FrameworkOverlay
{
    public static class ProfileStates
    {
        public const string k_none = "none";
        public const string k_pending = "pending";
        public const string k_request = "request";
        
        public static readonly List<string> k_serverTags = new List<string>{k_pending, k_request};
    }
}
