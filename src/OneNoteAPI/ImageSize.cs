namespace OneNote2007Output.OneNoteAPI
{
    /// <summary>
    /// An image's width and height; one made without them is not valid, and OneNote then picks the
    /// image's own size.
    /// </summary>
    public class ImageSize
    {
        private bool _valid;
        private int _width;
        private int _height;

        public bool Valid
        {
            get
            {
                return _valid;
            }
        }

        public int Width
        {
            get
            {
                return _width;
            }
        }

        public int Height
        {
            get
            {
                return _height;
            }
        }

        public ImageSize()
        {
            _valid = false;
        }

        public ImageSize(int Width, int Height)
        {
            _width = Width;
            _height = Height;
            _valid = true;
        }
    }
}
