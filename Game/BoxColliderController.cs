/*
 * Panel controller with no behaviour beyond what GuiController provides.
 */
using UnityEngine;

public class BoxColliderController : GuiController
{
}
