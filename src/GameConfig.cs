/*
 * Serializable player settings: a sound mute flag and a cloud services flag.
 */
using System;

[Serializable]
public class GameConfig
{
    public bool soundMuted;
    public bool cloudServices;
}
