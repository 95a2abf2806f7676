/*
 * Gives diet types fixed codes from 0 (PREDATOR) to 5 (DONTEAT).
 */
using UnityEngine;

//动物吃的食性
public enum EATTING
{
    PREDATOR=0,//猛禽
    OMNIVOROUS=1,//杂食
    CARNIVOROUS=2,//肉食
    HERBIVOROUS=3,//素食
    INSECTIVOROUS=4,//以昆虫为食
    DONTEAT=5//不进食
}
