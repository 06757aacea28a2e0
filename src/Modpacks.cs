/*
 * Holds a modpack's Minecraft version, description, URL and creation date.
 */
using System;

public class Modpacks
{
    public string mcVersion {get;set;}
    public string Description{get;set;}
    public string url {get;set;}
    public DateTime CreatedDate {get;set;}

}
