/*
 * Looks up the three power-up tickets in Store.Instance by fixed id strings, so store and GUI code
 * share one id per power-up; Store.Instance must exist before any call.
 */
using Market;
using UnityEngine;

public class StoreHelper
{
	public const string TICKETID_EXTRACAT = "powerup-extra-ammo";
	public const string TICKETID_FATS = "powerup-fat-ammo";
	public const string TICKETID_AIRSTRIKE = "powerup-air-attack";

    public static Ticket getExtraCatTicket()
    {
        return Store.Instance.FindTicket(TICKETID_EXTRACAT);
    }

    public static Ticket getFatsTicket()
    {
        return Store.Instance.FindTicket(TICKETID_FATS);
    }

    public static Ticket getAirstrikeTicket()
    {
        return Store.Instance.FindTicket(TICKETID_AIRSTRIKE);
    }
}
