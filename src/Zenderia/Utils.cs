/*
 * Declares an empty Utils class in the Zenderia namespace.
 */
using System.IO.Compression;

namespace Zenderia {
    public class Utils {
    }
}
