/*
 * Raw image generation result: a list of image strings, an untyped parameters object and an info
 * string.
 */
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class StableDiffusionResultResponse
    {
        public List<string> images { get; set; }
        public object parameters { get; set; }
        public string info { get; set; }
    }
}
