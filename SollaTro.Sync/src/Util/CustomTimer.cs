/*
 * System.Timers.Timer subclass that adds two public string fields, id and des.
 */
using System.Timers;

namespace SollaTro.Sync.Util;

class CustomTimer : System.Timers.Timer
{
    public string id;
    public string des;
}
