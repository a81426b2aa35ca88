/*
 * Top-level screen containers; STARTER_CONTAINER is 0, so it is the default.
 */
namespace SollaTro.Core.Enums.Screens;
public enum ScreenEnum
{
    STARTER_CONTAINER,
    CONTENT_CONTAINER,
}
