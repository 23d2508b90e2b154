/*
 * Adds nothing to WindowUI; all of its behaviour is inherited.
 */
using UnityEngine;

public class WaitingScreen : WindowUI
{
    
}
