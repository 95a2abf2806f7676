/*
 * Card subject categories coded 0 to 12, covering living things, vehicles, appliances, weapons,
 * food and other objects.
 */
using UnityEngine;
//动物卡片的种类
public enum KIND
{
    HUMAN = 0,//人类
    ANIMAL = 1,//陆地动物
    BIRD = 2,//鸟
    AQUATIC = 3,//海洋动物
    INSECT = 4,//昆虫
    PLANT = 5,//植物
    VEHICLE = 6,//陆地交通工具
    AIRCRAFT = 7,//飞行器 
    ELECTRICAL = 8,//电器
    WEAPON = 9,//武器
    FOOD = 10,//食物
    SHIP = 11,//水上交通工具
    OTHEROBJECT = 12//其它物体
}
