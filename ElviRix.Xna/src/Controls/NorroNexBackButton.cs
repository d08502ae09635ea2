using Microsoft.Xna.Framework.Graphics;
using ElviRix.Forms;

namespace ElviRix.Controls
{
    /// <summary>
    /// NorroNex Back 버튼 컨트롤 입니다.
    /// 클릭시 form을 이전 형식대로 종료 합니다.
    /// </summary>
    public class NorroNexBackButton : NorroNexButton
    {
        public NorroNexBackButton(NorroNexForm form)
            : base(form)
        {
        }

        /// <summary>
        /// Click handlers run first, and only then is the owning form closed.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();
            Owner.Close();
        }

        public override void LoadContent()
        {
            // The icon must be set before base.LoadContent runs.
            Image = Owner.FormManager.Content.Load<Texture2D>("Images/ButtonBack_50");
            
            base.LoadContent();
        }
    }
}
