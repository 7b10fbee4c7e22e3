/*
 * Groups a UcButtonEmail control and a Grid with an integer id and an email identifier string,
 * each exposed through a plain get/set property.
 */
using Bridetra.DrareTia.UserControlDrareTia;
using System.Windows.Controls;

namespace Bridetra.DrareTia.ViewModel
{
    public class MyButtonEmail
    {
        int id;
        string id_Email;
        UcButtonEmail myButton;
        Grid myGrid;
        /// <summary>
        /// Leaves id at 0 and the string, button and grid null until the properties are set.
        /// </summary>
        public MyButtonEmail()
        {

        }
        public MyButtonEmail(int id, string id_Email,UcButtonEmail myButton, Grid myGrid)
        {
            Id_Email = id_Email ;
            MyButton = myButton;
            MyGrid = myGrid;
            Id = id;
        }

        public int Id { get => id; set => id = value; }
        public Grid MyGrid { get => myGrid; set => myGrid = value; }
        public string Id_Email { get => id_Email; set => id_Email = value; }
        public UcButtonEmail MyButton { get => myButton; set => myButton = value; }
    }
}
