/*
 * Holds fixed 64-character hexadecimal strings for the setup payload entries, looked up by short
 * key names.
 */
using System.Collections.Generic;

namespace TouchMidiSetup {
  internal static class PayloadHashes {
    /// <summary>
    /// Keys: driver32, driver64, app, readme and notice; the dictionary is mutable despite
    /// readonly.
    /// </summary>
    public static readonly Dictionary<string,string> Values=new Dictionary<string,string>{{"driver32","caeb564b52615e764b599078e0f814b31bfde18b663429298596ffab1107e671"},{"notice","3965847d9d7d8eda4b2ea35c8363a06a132df8574f521b345e735913fbaf8317"},{"driver64","5556a11d902017f033c6dd5760b4bf51a100f8df8d8bf1d90ee9a5959de2fbef"},{"readme","4ca949d509379bbb14940174c031e106d6fb4bd43934f452b8ce55f7f36f68cd"},{"app","60bec7ed5e8c49949a88639fbc9598d70909145c07f2070b298357bcfb76b342"}};
  }
}
