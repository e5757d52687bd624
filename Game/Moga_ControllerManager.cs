/*
 * An empty MonoBehaviour component with no members.
 */
using UnityEngine;

public class Moga_ControllerManager : MonoBehaviour
{

}
