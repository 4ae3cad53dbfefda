/*
 * Adds no members, so all behaviour comes from EditorSocial.
 */
using UnityEngine;

namespace Vellatix.Social
{
    public class StandaloneSocial : EditorSocial
    {
    }

}
