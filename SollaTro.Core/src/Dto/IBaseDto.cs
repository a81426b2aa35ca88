/*
 * Base DTO shape that carries a string list and a string-keyed error dictionary.
 */
using SollaTro.Core.Common;
using System;
using System.Collections.Generic;

namespace SollaTro.Core.Dto;

public interface IBaseDto
{
    List<String> ListObj { get; set; }
    Dictionary<String, String> ErrorCollection { get; set; }
}
