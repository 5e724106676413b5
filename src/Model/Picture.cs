/*
 * Carries an image's bytes and path, with id preset to -1 and before preset to true.
 */
namespace Frigg.Model
{
    public class Picture
    {
        public int id 
        { 
            get; 
            set;
        } = -1;

        public byte[] bytes
        {
            get;
            set;
        }

        public string path
        {
            get;
            set;
        }

        public bool before 
        { 
            get; 
            set;
        } = true;
    }
}
