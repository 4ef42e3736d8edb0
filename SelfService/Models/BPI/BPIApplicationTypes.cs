/*
 * Wraps a metadata object together with a list of application types.
 */
using System.Collections.Generic;

namespace SelfService.Models.BPI
{
	public class BPIApplicationTypes 
	{
      public Metadata metadata { get; set; }
      public List<ApplicationType> data { get; set; } 
	}
}
