using System.Windows.Forms;
using BRIRETO.CommLib;

namespace TORLAFEN
{
    public static class ControlExtensions
    {
        /// <summary>
        /// Форма может быть закрыта в то время, когда некий поток пытается вызвать на ней инфвок.
        /// В таком случае возникает исключение. Этот метод позволяет его перехватить и игнорировать.
        /// В случае если окно закрыто, возвращается false
        /// </summary>
        public static bool TryInvoke( this Control control, Net4Action action )
        {
            try
            {
                control.Invoke( action );
                return true;
            }
            catch( System.InvalidOperationException )
            {
                return false;
            }
        }
    }
}
