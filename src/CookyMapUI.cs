/*
 * A MapUI subclass that adds only an empty constructor.
 */
using UnityEngine;

public class CookyMapUI:MapUI {

    public CookyMapUI()
    {
    }

   
}
