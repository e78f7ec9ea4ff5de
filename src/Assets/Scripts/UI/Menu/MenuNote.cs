/*
 * Holds references for a menu note page, such as its title, text fields, arrow controllers, term
 * list and eleven icon slots, and has no behavior of its own.
 */
using UnityEngine;

using UnityEngine.UI;

public class MenuNote {
	public Transform note;
	public Image title;
	public Text terms;
	public Text page_num;
    public UIImageEX border;
    public UIController termR;
    public UIController termL;
    public Text status_name;
    public Text status_param;
    public Transform termlist;

	public const int cMenuIconmax = 11;
	public UIImageEX[]	icons = new UIImageEX[cMenuIconmax];
}
