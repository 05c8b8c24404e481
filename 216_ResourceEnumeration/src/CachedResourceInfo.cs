/*
 * Serializable snapshot of a resource's identity, title, launch, subscription, power-off,
 * pre-launch, desktop and content URLs and its type string. Properties other than the two retry
 * and ticketed URLs can only be set from inside the assembly.
 */
using System;

[Serializable]
public class CachedResourceInfo
{
  public string Id { get; internal set; }

  public string Title { get; internal set; }

  public string IcaLaunchUrl { get; internal set; }

  public string IcaLaunchRetryUrl { get; set; }

  public string ResourceUrl { get; internal set; }

  public string SubscriptionUrl { get; internal set; }

  public string MachinePowerOffUrl { get; internal set; }

  public string PreLaunchUrl { get; internal set; }

  public string TicketedContentUrl { get; set; }

  public string DesktopAssignmentType { get; internal set; }

  public string DesktopHostname { get; internal set; }

  public string AssignDesktopUrl { get; internal set; }

  public string ContentLocation { get; internal set; }

  public string Type { get; internal set; }

  public bool IsDesktop
  {
    // True only for an exact, case-sensitive match of Type against this literal; a null Type gives
    // false.
    get { return Type == "Obrotro.MPS.Desktop"; }
  }
}
