using System.Collections.Generic;
using System.Security.Cryptography;

namespace TouchMidiSetup {
  internal static class PayloadHashes {
    /// <summary>
    /// Hex SHA-256 digests, 64 characters each, keyed by payload name, that shipped files are
    /// checked against.
    /// </summary>
    public static readonly Dictionary<string,string> Values=new Dictionary<string,string>{{"driver32","b06f8d413cb2d91f107af2dc7325e4ffb87a7f750bed3e8d3f17d799ebc5b478"},{"notice","b96312f922b6607c4ffa49eada51dbd1921709f8f1c9bb044fc56c9d57209a89"},{"driver64","82d1708f4c1292b5b01d69db6c805af1692225de404659c2fd0a8b5685d6a3bb"},{"readme","2ec6a08058798ec8dd0fe5b2c906241bbbfa340154579676d068a04550e0f180"},{"app","37dbc36a2432116348f6833f5f285c40b14061c5d146d871c862cc637987e72a"}};
  }
}
