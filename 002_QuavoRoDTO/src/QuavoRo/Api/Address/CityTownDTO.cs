/*
 * Holds an identifier and a name as two settable string properties, with an empty constructor.
 */
using System;

namespace QuavoRo.Api.Address
{
	public class CityTownDTO
	{
		public CityTownDTO ()
		{
		
		}
	    public String ID { get; set; }
		public String Name { get;set;}
	}
}
