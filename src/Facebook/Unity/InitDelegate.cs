/*
 * Declares a parameterless callback that is raised once initialisation has finished.
 */
namespace Facebook.Unity
{
    public delegate void InitDelegate();
}
