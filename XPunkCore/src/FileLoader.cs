/*
 * Content-loading hooks called by Engine; both methods return without doing anything.
 */
namespace XPunk.Core
{
    public class FileLoader
    {
        public void LoadContent()
        {
            return;
        }

        public void UnloadContent()
        {
            return;
        }
    }
}
