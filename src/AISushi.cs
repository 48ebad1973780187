/*
 * An AITemplate enemy with nothing added beyond the base class.
 */
using UnityEngine;

public class AISushi : AITemplate {	
}
