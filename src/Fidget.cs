/*
 * One catalogue entry; its owned id is category_id followed by type_id.
 */
using System;

[Serializable]
public class Fidget
{
    public int type_id;
    public int category_id;
    public int price;
    public bool purchased;
}
