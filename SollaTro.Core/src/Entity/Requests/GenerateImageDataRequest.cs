/*
 * Three nested classes built for an image-generation call. GenerateImageRequest holds a Url and
 * Token, and its Data holds a version and an input. The input carries prompt, negative prompt and
 * output count. None of them derives from BaseRequest.
 */
namespace SollaTro.Core.Entity.Requests;

public class GenerateImageRequest
{
    public string Url { get; set; }

    public GenerateImageDataRequest Data { get; set; }

    public string Token { get; set; }
}

public class GenerateImageDataRequest
{
    public string version { get; set; }

    public GenerateImageInputRequest input { get; set; }
}

public class GenerateImageInputRequest
{
    public string prompt { get; set; }

    public string negative_prompt { get; set; }

    public int num_outputs { get; set; }
}
