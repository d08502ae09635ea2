/*
 * Holds one social network provider's ID, name, links and logo. Every setter is internal, so only
 * this assembly fills an instance, and assigning a new logo address also builds the matching
 * LogoImage.
 */
namespace ElviRix.Features
{
    public class SNSProvider
    {
        private string _logo;

        internal SNSProvider()
        {
        }

        public string ID
        {
            get;
            internal set;
        }

        public string Name
        {
            get;
            internal set;
        }

        //维护的字段
        public string Logo
        {
            get
            {
                return _logo;
            }
            internal set
            {
                // The logo image is rebuilt only when the address actually changes, so assigning
                // the same string again keeps the existing LogoImage object.
                if (_logo != value)
                {
                    _logo = value;
                    GetSocialLogoData(_logo);
                }
            }
        }

        //维护的字段
        public string LoginUrl
        {
            get;
            internal set;
        }

        public string Url
        {
            get;
            internal set;
        }

        public XImage LogoImage
        {
            get;
            internal set;
        }


        //根据Logo地址创建对应的图片
        private void GetSocialLogoData(string logoUrl)
        {
            LogoImage = new XImage(logoUrl);
        }
    }
}
