/*
 * Response that lists parameters as Code, Name and Value string triples. Value stays a string, so
 * callers convert it themselves.
 */
using System.Collections.Generic;

namespace SollaTro.Core.Entity.Response
{
    public class GetParameterByTypeResponse : BaseResponse
    {
        public List<GetParameterByTypeResponseData> Data { get; set; }
    }

    public class GetParameterByTypeResponseData
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
