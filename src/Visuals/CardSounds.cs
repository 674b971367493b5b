/*
 * Turns a sound id into a short mono AudioClip by drawing it sample by sample from a table of
 * layer recipes, with no audio files involved. Build looks the id up in Bank, then in Extra, and
 * sizes a buffer to the longest layer plus a tail. Render adds each layer into that buffer, all
 * drawing from one random generator seeded from the id. Polish then smooths the mix, adds a short
 * two-tap echo and fades both edges. Build finally soft-clips the buffer and scales it to a fixed
 * peak before copying it into the clip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MildMayhem.Visuals
{
    /// <summary>
    /// Shared bank of mechanical card sounds. Each card's audio is a stack of simple premiced
    /// layers - footsteps, a ticking bomb, whirring wings, a bonk, a shutter-clack - drawn as
    /// raw samples. No clips to ship, no synthesiser voices to hear. Reused by anything that
    /// wants the same sound (a card, its volley shot, its mark, or its trap) so they can never
    /// drift apart.
    /// </summary>
    internal static class CardSounds
    {
        /// <summary>
        /// One layer of a sound: a single oscillator, noise source or crackle placed on the
        /// timeline. Render reads the fields differently for each kind, so which frequency fields
        /// matter depends on T.
        /// </summary>
        internal struct L
        {
            /// <summary>
            /// Kind of layer, read by the switch in Render: 's' sine, 'w' saw, 'q' square, 't'
            /// triangle, 'v' vibrato sine, 'n' filtered noise, 'b' bell, 'k' kick, 'c' crackle. Any
            /// other letter adds silence.
            /// </summary>
            public char T;
            /// <summary>
            /// F0 and F1 are start and end values, glided across the layer. They are usually Hz,
            /// but for 'n' they are the noise smoothing mix. S is the start time in seconds, D the
            /// length in seconds and V the gain. The 'v' kind reads P as its vibrato rate in Hz,
            /// and 'c' reads it as the chance that a sample clicks.
            /// </summary>
            public float F0, F1, S, D, V, P;
            /// <summary>
            /// P defaults to zero, so entries that need no extra value can pass six arguments.
            /// </summary>
            public L(char t, float f0, float f1, float s, float d, float v, float p = 0f)
            { T = t; F0 = f0; F1 = f1; S = s; D = d; V = v; P = p; }
        }

        /// <summary>
        /// Recipes keyed by sound id. Every layer in an array is mixed into the same buffer, each
        /// at its own start time, so layers may overlap or follow one another. Build checks this
        /// table before Extra, so an id present in both would use this entry.
        /// </summary>
        private static readonly Dictionary<string, L[]> Bank
            = new Dictionary<string, L[]>
        {
            // ===== cards =====
            { "heavy_metal", new[] { new L('w',82f,82,0,.5f,.45f), new L('w',123f,123,0,.5f,.35f),
                new L('k',110,40,0,.3f,.6f) }},                                            // headbang chug
            { "quick_fingers", new[] { new L('q',1500f,1500,0,.03f,.4f), new L('q',1800f,1800,.06f,.03f,.4f),
                new L('q',2100f,2100,.12f,.03f,.4f), new L('q',2400f,2400,.18f,.05f,.4f) }},
            { "marathon_runner", new[] { new L('k',90,70,0,.06f,.5f), new L('k',90,70,.14f,.06f,.5f),
                new L('k',95,70,.26f,.06f,.5f), new L('n',.1f,.5f,0,.35f,.15f) }},          // running legs
            { "anchor", new[] { new L('b',110,0,0,1f,.55f), new L('k',60,35,0,.4f,.5f),
                new L('n',.05f,.02f,0,.5f,.2f) }},                                          // heavy toll
            { "overstuffed_magazine", new[] { new L('c',0,0,0,.4f,.6f,.15f), new L('b',1320,0,.3f,.2f,.3f),
                new L('k',140,70,.35f,.15f,.4f) }},
            { "long_barrel", new[] { new L('s',3000,600,0,.18f,.4f), new L('n',.9f,.4f,0,.12f,.4f),
                new L('b',2400,0,.05f,.3f,.2f) }},
            { "bunny_hop", new[] { new L('s',250,700,0,.12f,.5f), new L('s',350,900,.14f,.12f,.5f),
                new L('n',.3f,.05f,.28f,.1f,.2f) }},
            { "thick_skin", new[] { new L('k',70,50,0,.25f,.6f), new L('n',.04f,.02f,0,.25f,.4f),
                new L('t',90,90,0,.3f,.3f) }},
            { "marksman", new[] { new L('b',2093,0,0,.6f,.4f), new L('n',.9f,.2f,0,.04f,.4f),
                new L('s',1400,1400,.1f,.08f,.15f) }},
            { "featherweight", new[] { new L('n',.2f,.7f,0,.6f,.25f), new L('s',900,1400,0,.5f,.12f,2f),
                new L('b',2637,0,.3f,.4f,.15f) }},
            { "second_wind", new[] { new L('n',.05f,.4f,0,.5f,.3f), new L('b',523,0,.3f,.5f,.3f),
                new L('b',659,0,.45f,.5f,.3f), new L('s',200,260,0,.6f,.15f) }},
            { "adrenaline", new[] { new L('k',70,60,0,.12f,.6f), new L('k',70,60,.18f,.1f,.6f),
                new L('k',80,60,.32f,.08f,.6f), new L('w',400,1200,.3f,.3f,.2f) }},
            { "packed_lunch", new[] { new L('n',.8f,.2f,0,.12f,.4f), new L('b',784,0,.1f,.35f,.3f),
                new L('b',988,0,.2f,.35f,.3f) }},
            { "opening_rush", new[] { new L('w',200,800,0,.3f,.3f), new L('k',100,50,.28f,.2f,.5f),
                new L('n',.5f,.9f,.1f,.25f,.3f) }},
            { "rage_meter", new[] { new L('w',90,160,0,.8f,.35f), new L('n',.1f,.5f,0,.8f,.3f),
                new L('v',500,700,0,.8f,.1f,25f) }},
            { "underdog", new[] { new L('b',330,0,0,.5f,.4f), new L('b',262,0,.2f,.6f,.4f),
                new L('t',65,65,0,.7f,.3f) }},
            { "collector", new[] { new L('b',1568,0,0,.2f,.3f), new L('b',1976,0,.1f,.2f,.3f),
                new L('b',2349,0,.2f,.2f,.3f), new L('b',1568,0,.3f,.4f,.3f) }},
            { "grudge", new[] { new L('w',60,50,0,.6f,.4f), new L('n',.1f,.03f,0,.4f,.4f),
                new L('v',200,120,.1f,.5f,.15f,12f) }},
            { "counter_spark", new[] { new L('c',0,0,0,.15f,.7f,.2f), new L('s',2600,500,0,.12f,.4f),
                new L('k',130,60,.05f,.12f,.4f) }},
            { "triple_tap", new[] { new L('q',1000,1000,0,.04f,.4f), new L('q',1000,1000,.09f,.04f,.4f),
                new L('q',1300,1300,.18f,.06f,.45f) }},
            { "shrapnel", new[] { new L('c',0,0,0,.25f,.8f,.3f), new L('n',.9f,.6f,0,.1f,.5f),
                new L('s',1600,300,0,.15f,.2f) }},
            { "quick_draw", new[] { new L('k',160,60,0,.04f,.5f), new L('n',.9f,.5f,0,.03f,.5f),
                new L('b',3136,0,.06f,.15f,.3f), new L('k',160,60,.12f,.04f,.5f) }},
            { "pocket_watch", new[] { new L('b',2093,0,0,.1f,.4f), new L('b',2093,0,.5f,.1f,.4f),
                new L('b',2637,0,1f,.4f,.4f) }},
            { "railgun_round", new[] { new L('s',60,2400,0,.25f,.4f), new L('k',200,40,.22f,.2f,.7f),
                new L('n',.9f,.1f,.22f,.15f,.5f) }},
            { "power_shot", new[] { new L('s',80,500,0,.5f,.4f), new L('w',60,120,0,.5f,.25f),
                new L('k',120,35,.5f,.35f,.7f), new L('b',523,0,.5f,.6f,.2f) }},
            { "cluster_shot", new[] { new L('k',150,60,0,.1f,.5f), new L('c',0,0,.05f,.35f,.7f,.1f),
                new L('b',1760,0,.1f,.2f,.2f), new L('b',2093,0,.18f,.2f,.2f) }},
            { "spiral_burst", new[] { new L('s',400,1600,0,.5f,.3f,1.5f), new L('b',2349,0,.1f,.3f,.2f),
                new L('b',2637,0,.25f,.3f,.2f), new L('b',3136,0,.4f,.3f,.2f) }},
            { "axe_throw", new[] { new L('n',.2f,.6f,0,.45f,.35f), new L('v',300,200,0,.45f,.3f,30f),
                new L('k',120,50,0,.1f,.4f) }},
            { "bladestorm", new[] { new L('n',.95f,.4f,0,.4f,.35f), new L('b',3136,0,0,.5f,.2f),
                new L('b',2093,0,.05f,.5f,.2f), new L('s',900,1800,0,.3f,.15f) }},
            { "tesla_coil", new[] { new L('c',0,0,0,.4f,.7f,.25f), new L('w',60,60,0,.4f,.3f),
                new L('s',2000,600,.05f,.3f,.2f) }},
            { "black_magnet", new[] { new L('s',1400,100,0,.5f,.45f), new L('n',.7f,.05f,0,.5f,.3f),
                new L('k',60,40,.45f,.2f,.5f) }},
            { "smoke_screen", new[] { new L('n',.04f,.03f,0,.9f,.5f), new L('n',.3f,.05f,0,.3f,.3f),
                new L('s',150,100,0,.6f,.1f) }},
            { "hailstorm", new[] { new L('c',0,0,0,.9f,.5f,.04f), new L('b',3520,0,.1f,.15f,.15f),
                new L('b',3136,0,.3f,.15f,.15f), new L('n',.6f,.3f,0,.8f,.15f) }},
            { "sun_beam", new[] { new L('b',1047,0,0,.9f,.35f), new L('w',261,265,0,.8f,.2f),
                new L('s',2093,2093,0,.9f,.15f), new L('n',.6f,.2f,0,.5f,.15f) }},
            { "anvil_drop", new[] { new L('s',1200,200,0,.5f,.3f), new L('k',100,35,.5f,.3f,.7f),
                new L('b',659,0,.52f,.8f,.4f) }},
            { "air_strike", new[] { new L('w',150,500,0,.6f,.35f), new L('n',.3f,.1f,0,.6f,.3f),
                new L('k',80,35,.65f,.3f,.6f) }},
            { "toxic_rain", new[] { new L('c',0,0,0,.8f,.4f,.03f), new L('s',500,150,0,.4f,.2f,.4f),
                new L('n',.2f,.5f,0,.8f,.2f) }},
            { "sentry_gun", new[] { new L('q',900,900,0,.04f,.4f), new L('q',900,900,.15f,.04f,.4f),
                new L('q',900,900,.3f,.04f,.4f), new L('b',1175,0,.45f,.3f,.25f) }},
            { "fire_orbit", new[] { new L('n',.2f,.6f,0,.8f,.3f), new L('v',130,190,0,.8f,.3f,10f),
                new L('c',0,0,0,.8f,.3f,.01f) }},
            { "vampire_bat", new[] { new L('v',1800,900,0,.35f,.3f,35f), new L('s',2200,1200,.1f,.3f,.2f),
                new L('n',.9f,.4f,.3f,.05f,.3f) }},
            { "medic_drop", new[] { new L('b',1318,0,0,.4f,.35f), new L('b',1568,0,.15f,.4f,.35f),
                new L('b',2093,0,.3f,.6f,.35f) }},
            { "last_gift", new[] { new L('b',196,0,0,1.2f,.4f), new L('b',233,0,.2f,1f,.3f),
                new L('k',55,35,.9f,.5f,.6f), new L('n',.4f,.04f,.9f,.5f,.4f) }},

            // ===== card game / meta =====
            { "durak", new[] { new L('n',.9f,.6f,0,.05f,.5f), new L('n',.9f,.6f,.12f,.05f,.5f),
                new L('b',880,0,.25f,.4f,.3f), new L('t',110,110,.25f,.3f,.2f) }},
            { "blackjack", new[] { new L('n',.9f,.5f,0,.06f,.4f), new L('b',1976,0,.1f,.3f,.3f),
                new L('b',1568,0,.3f,.3f,.3f), new L('b',1976,0,.5f,.5f,.3f) }},
            { "smash_bros", new[] { new L('k',140,40,0,.2f,.7f), new L('n',.6f,.1f,0,.2f,.6f),
                new L('s',2800,200,0,.3f,.2f), new L('b',1245,0,.1f,.5f,.2f) }},
            { "freddy", new[] { new L('b',523,0,0,.4f,.3f), new L('b',659,0,.4f,.4f,.3f),
                new L('b',784,0,.8f,.4f,.3f), new L('b',659,0,1.2f,.4f,.3f), new L('b',523,0,1.6f,.6f,.3f) }},
            { "take_everything", new[] { new L('b',1047,0,0,.2f,.3f), new L('b',1319,0,.07f,.2f,.3f),
                new L('b',1568,0,.14f,.2f,.3f), new L('b',2093,0,.21f,.5f,.3f), new L('c',0,0,.15f,.6f,.4f,.1f) }},
            { "just_monika", new[] { new L('s',440,440,0,.3f,.3f), new L('n',.9f,.9f,0,.08f,.5f),
                new L('q',220,220,.1f,.15f,.25f), new L('s',880,110,.2f,.4f,.3f), new L('c',0,0,0,.5f,.5f,.2f) }},
            { "monopoly", new[] { new L('c',0,0,0,.4f,.5f,.12f), new L('b',1568,0,.4f,.2f,.3f),
                new L('b',1976,0,.5f,.2f,.3f), new L('k',100,50,.4f,.1f,.4f) }},
            { "all_stats_up", new[] { new L('b',523,0,0,.25f,.3f), new L('b',659,0,.1f,.25f,.3f),
                new L('b',784,0,.2f,.25f,.3f), new L('b',1047,0,.3f,.25f,.3f), new L('b',1319,0,.4f,.5f,.3f) }},
            { "rocket_launcher", new[] { new L('n',.9f,.3f,0,.4f,.4f), new L('s',200,900,0,.4f,.3f),
                new L('k',100,40,.05f,.1f,.5f) }},
            { "freddy_scare", new[] { new L('n',1f,1f,0,.5f,.8f), new L('w',70,2400,0,.5f,.5f),
                new L('k',90,30,0,.5f,.8f), new L('c',0,0,0,.5f,.7f,.4f) }},
            { "brimstone", new[] { new L('w',60,45,0,.5f,.4f), new L('n',.08f,.02f,0,.5f,.3f),
                new L('b',233,0,.05f,.5f,.2f) }},
            { "energy_drink", new[] { new L('n',.9f,.15f,0,.1f,.5f), new L('n',.3f,.9f,.1f,.3f,.35f),
                new L('b',1760,0,.38f,.3f,.25f) }},
            { "sneezing_fit", new[] { new L('n',.2f,.9f,0,.14f,.5f), new L('s',900,300,.14f,.12f,.5f),
                new L('n',.9f,.2f,.14f,.1f,.4f) }},
            { "banana_peel", new[] { new L('v',700,140,0,.35f,.5f,18f), new L('n',.8f,.2f,.28f,.1f,.3f) }},
            { "cannonball_potato", new[] { new L('k',140,38,0,.4f,.8f), new L('n',.12f,.03f,0,.35f,.5f),
                new L('s',260,90,.05f,.2f,.3f) }},
            { "running_start", new[] { new L('k',100,80,0,.07f,.5f), new L('k',100,80,.12f,.07f,.5f),
                new L('k',110,80,.22f,.07f,.5f), new L('n',.1f,.8f,0,.4f,.3f) }},
            { "coin_flip", new[] { new L('b',2093,0,0,.5f,.5f), new L('b',2637,0,.12f,.45f,.4f),
                new L('s',400,1200,0,.3f,.12f) }},
            { "panic_button", new[] { new L('q',900,900,0,.08f,.4f), new L('q',900,900,.12f,.08f,.4f),
                new L('q',1200,1200,.24f,.08f,.4f), new L('q',1200,1200,.36f,.08f,.4f) }},
            { "wobbly_rounds", new[] { new L('v',330,330,0,.5f,.5f,9f), new L('v',495,495,.05f,.45f,.25f,7f) }},
            { "hatsune_miku", new[] { new L('v',1047,1047,0,.18f,.35f,6f), new L('v',1319,1319,.14f,.18f,.35f,6f),
                new L('v',1568,1568,.28f,.18f,.35f,6f), new L('v',2093,2093,.42f,.4f,.4f,7f),
                new L('b',2637,0,.42f,.4f,.15f) }},
            { "punch_card", new[] { new L('k',220,60,0,.1f,.6f), new L('n',.9f,.5f,.02f,.04f,.5f),
                new L('b',2093,0,.1f,.4f,.35f) }},
            { "slow_burn", new[] { new L('w',70,140,0,.8f,.3f), new L('n',.04f,.2f,0,.8f,.3f),
                new L('c',0,0,0,.8f,.25f,.002f) }},
            { "echo_chamber", new[] { new L('s',660,660,0,.1f,.5f), new L('s',660,660,.16f,.1f,.33f),
                new L('s',660,660,.32f,.1f,.2f), new L('s',660,660,.48f,.1f,.1f) }},
            { "party_popper", new[] { new L('k',300,50,0,.07f,.7f), new L('n',.9f,.3f,0,.1f,.7f),
                new L('n',.8f,.8f,.1f,.35f,.15f), new L('b',2637,0,.12f,.4f,.2f) }},
            { "four_leaf_clover", new[] { new L('b',1318,0,0,.35f,.4f), new L('b',1760,0,.1f,.35f,.4f),
                new L('b',2217,0,.2f,.5f,.4f) }},
            { "zap", new[] { new L('n',1f,.3f,0,.08f,.6f), new L('w',2400,180,0,.22f,.4f), new L('s',60,60,0,.25f,.4f) }},
            { "leech_fang", new[] { new L('n',.7f,.2f,0,.05f,.5f), new L('s',220,90,.03f,.3f,.45f),
                new L('v',880,880,.2f,.3f,.12f,14f) }},
            { "iron_will", new[] { new L('b',220,0,0,.7f,.6f), new L('k',90,50,0,.2f,.5f),
                new L('n',.5f,.1f,0,.05f,.4f) }},
            { "rubber_rounds", new[] { new L('s',300,900,0,.08f,.5f), new L('s',300,900,.1f,.08f,.4f),
                new L('s',300,900,.2f,.08f,.3f) }},
            { "last_stand", new[] { new L('k',70,40,0,.5f,.6f), new L('w',110,110,0,.6f,.25f),
                new L('b',440,0,.1f,.8f,.2f) }},
            { "chain_zap", new[] { new L('c',0,0,0,.25f,.7f,.12f), new L('q',1500,700,0,.1f,.25f),
                new L('q',1900,500,.12f,.1f,.25f) }},
            { "homing_bird", new[] { new L('s',1600,2600,0,.1f,.4f), new L('s',2600,1800,.12f,.1f,.4f),
                new L('s',1700,2900,.26f,.12f,.4f) }},
            { "rubber_duck_rampage", new[] { new L('q',520,380,0,.12f,.4f), new L('q',560,400,.16f,.12f,.4f),
                new L('n',.3f,.3f,0,.1f,.15f) }},
            { "sky_is_falling", new[] { new L('n',.6f,.05f,0,.9f,.4f), new L('s',1800,200,0,.9f,.3f) }},
            { "pinata_panic", new[] { new L('k',180,80,0,.06f,.6f), new L('n',.7f,.4f,.04f,.2f,.4f),
                new L('b',1568,0,.15f,.2f,.2f), new L('b',2093,0,.2f,.2f,.2f) }},
            { "boomerang_bullets", new[] { new L('v',300,600,0,.5f,.4f,22f), new L('n',.1f,.5f,0,.5f,.2f) }},
            { "bullet_eater", new[] { new L('n',.1f,.9f,0,.25f,.4f), new L('s',120,60,.2f,.12f,.6f),
                new L('b',330,0,.3f,.3f,.2f) }},
            { "master_sword", new[] { new L('n',.95f,.5f,0,.15f,.3f), new L('b',1568,0,0,.8f,.4f),
                new L('b',2349,0,.02f,.7f,.25f) }},
            { "poke_ball", new[] { new L('s',500,1300,0,.1f,.4f), new L('n',.8f,.3f,.12f,.1f,.3f),
                new L('b',1175,0,.2f,.4f,.3f), new L('b',1760,0,.28f,.4f,.3f) }},
            { "pirate", new[] { new L('w',130,130,0,.25f,.35f), new L('w',98,98,.28f,.45f,.4f),
                new L('n',.3f,.05f,0,.15f,.2f) }},
            { "slot_machine", new[] { new L('q',700,1400,0,.6f,.15f), new L('b',1760,0,.6f,.4f,.4f),
                new L('b',1760,0,.72f,.4f,.4f), new L('b',1760,0,.84f,.6f,.4f) }},
            { "lightning_rod", new[] { new L('n',1f,.2f,0,.05f,.7f), new L('k',80,30,.02f,.6f,.6f),
                new L('n',.1f,.02f,.05f,.7f,.3f) }},
            { "bee_swarm", new[] { new L('w',230,250,0,.7f,.25f), new L('w',240,220,0,.7f,.2f),
                new L('v',460,460,0,.7f,.1f,40f) }},
            { "firework_launcher", new[] { new L('n',.9f,.3f,0,.4f,.3f), new L('s',300,1900,0,.4f,.25f),
                new L('k',200,40,.42f,.3f,.6f), new L('c',0,0,.45f,.5f,.5f,.03f) }},
            { "snowball_effect", new[] { new L('n',.05f,.3f,0,.3f,.5f), new L('n',.6f,.9f,.25f,.1f,.4f),
                new L('k',120,60,.28f,.15f,.4f) }},
            { "cow_from_above", new[] { new L('w',118,82,0,.8f,.45f), new L('s',620,420,0,.8f,.1f) }},
            { "lighter", new[] { new L('c',0,0,0,.08f,.8f,.2f), new L('n',.3f,.1f,.08f,.5f,.3f),
                new L('b',3136,0,.02f,.15f,.2f) }},
            { "time_bubble", new[] { new L('s',900,120,0,.6f,.4f,.5f), new L('t',60,45,0,.6f,.3f),
                new L('q',1100,1100,.5f,.04f,.3f), new L('q',1100,1100,.75f,.04f,.25f) }},
            { "campfire", new[] { new L('n',.08f,.3f,0,.7f,.25f), new L('c',0,0,0,.7f,.6f,.01f),
                new L('b',523,0,.05f,.4f,.15f) }},
            { "storm_caller", new[] { new L('k',90,35,0,.5f,.5f), new L('n',.9f,.1f,.05f,.1f,.5f),
                new L('b',660,0,.06f,.5f,.25f), new L('s',80,80,0,.6f,.2f) }},
            { "mine_layer", new[] { new L('q',880,880,0,.05f,.4f), new L('q',880,880,.3f,.05f,.4f),
                new L('q',1320,1320,.6f,.08f,.4f), new L('k',150,60,0,.06f,.4f) }},
            { "nova_block", new[] { new L('s',80,600,0,.3f,.5f), new L('n',.4f,.95f,.2f,.25f,.4f),
                new L('b',1047,0,.28f,.6f,.25f) }},
            { "traps", new[] { new L('k',200,50,0,.08f,.6f), new L('b',1047,0,0,.15f,.4f),
                new L('q',440,440,.25f,.06f,.3f), new L('q',660,660,.5f,.06f,.3f) }},
            { "mr_meeseeks", new[] { new L('s',900,600,0,.12f,.4f), new L('s',1100,700,.14f,.15f,.4f),
                new L('n',.9f,.9f,.3f,.08f,.15f), new L('b',1568,0,.32f,.4f,.25f) }},
            { "singularity", new[] { new L('s',900,40,0,.8f,.45f,2.2f), new L('n',.8f,.02f,0,.8f,.3f),
                new L('k',50,30,.7f,.4f,.4f) }},
            { "ticking_time_bomb", new[] { new L('q',1000,1000,0,.03f,.5f), new L('q',1000,1000,.25f,.03f,.5f),
                new L('q',1000,1000,.5f,.03f,.5f), new L('q',1400,1400,.75f,.06f,.5f) }},
            { "tableflip", new[] { new L('n',.4f,.9f,0,.12f,.5f), new L('k',160,50,.1f,.2f,.7f),
                new L('c',0,0,.1f,.5f,.6f,.05f) }},
            { "d100", new[] { new L('c',0,0,0,.5f,.6f,.08f), new L('b',1245,0,.5f,.5f,.4f),
                new L('b',1661,0,.6f,.5f,.3f) }},
            { "only_claude_knows", new[] { new L('v',440,880,0,.9f,.3f,6f), new L('q',330,990,.1f,.7f,.15f),
                new L('b',1760,0,.5f,.6f,.3f), new L('n',.2f,.9f,.2f,.5f,.1f) }},
        };

        // Shared voices.
        private static readonly Dictionary<string, L[]> Extra = new Dictionary<string, L[]>
        {
            { "brimstone_charge", new[] { new L('w',70,900,0,.5f,.4f), new L('s',105,1350,0,.5f,.2f),
                new L('n',.1f,.4f,0,.5f,.2f) }},
            { "brimstone_beam", new[] { new L('w',52,58,0,1f,.5f), new L('w',156,150,0,1f,.2f),
                new L('s',41,41,0,1f,.5f), new L('c',0,0,0,1f,.3f,.02f) }},
            { "jackpot", new[] { new L('b',1318,0,0,.5f,.4f), new L('b',1568,0,.07f,.5f,.4f),
                new L('b',2093,0,.14f,.5f,.4f), new L('c',0,0,.1f,1f,.6f,.09f) }},
            { "coin_rain", new[] { new L('b',2489,0,0,.2f,.4f) }},
            { "poison", new[] { new L('s',300,120,0,.3f,.3f,.5f), new L('n',.1f,.4f,0,.3f,.2f) }},
            { "slam", new[] { new L('k',110,35,0,.3f,.8f), new L('n',.4f,.05f,0,.25f,.6f),
                new L('c',0,0,0,.3f,.3f,.05f) }},
            { "trap_boom", new[] { new L('k',90,30,0,.5f,.8f), new L('n',.6f,.05f,0,.45f,.6f),
                new L('b',262,0,0,.5f,.2f) }},
            { "trap_arm", new[] { new L('q',1200,1200,0,.05f,.4f), new L('q',1800,1800,.08f,.07f,.4f) }},
            { "bird_dive", new[] { new L('s',2800,500,0,.25f,.4f), new L('n',.5f,.9f,0,.25f,.2f) }},
            { "pirate_steal", new[] { new L('b',1175,0,0,.4f,.4f), new L('b',880,0,.12f,.4f,.4f),
                new L('b',587,0,.24f,.7f,.4f) }},
            { "firework_burst", new[] { new L('k',220,50,0,.25f,.7f), new L('c',0,0,0,.8f,.6f,.06f),
                new L('b',3136,0,.03f,.5f,.2f) }},
            { "zap_hit", new[] { new L('n',1f,.4f,0,.06f,.6f), new L('w',1800,300,0,.12f,.35f) }},
            { "eat", new[] { new L('s',700,150,0,.12f,.5f), new L('k',140,60,.08f,.15f,.5f) }},
        };

        /// <summary>Does this id have a bank entry at all?</summary>
        public static bool Has(string id) => Bank.ContainsKey(id) || Extra.ContainsKey(id);

        /// <summary>
        /// Build the one-shot clip for this sound at the given rate, or null when there is
        /// nothing to hear. The id seeds the noise inside the clip, so the sound is the same
        /// every time it is built and different on every id.
        /// </summary>
        public static AudioClip Build(string id, int rate)
        {
            // Bank is checked first and Extra only on a miss. An unknown id returns null rather
            // than an empty clip. A null id throws, because Dictionary lookups reject null keys.
            if (!Bank.TryGetValue(id, out var lays) && !Extra.TryGetValue(id, out lays)) return null;

            // Starting at 0.1 s sets a floor, so a sound whose layers all end earlier still gets a
            // 0.3 s buffer after the tail is added.
            float dur = 0.1f;
            // The buffer must reach the latest layer end, S + D, not the sum of the layer lengths,
            // because layers overlap. For example, quick_fingers ends at its last blip, 0.18 +
            // 0.05 = 0.23 s.
            foreach (var l in lays) dur = Mathf.Max(dur, l.S + l.D);
            // The extra 0.2 s leaves room for the echo taps that Polish adds after the last layer,
            // and for the fade-out.
            dur += 0.2f;
            // Sample count is the rate times seconds, truncated. For quick_fingers at 48000 Hz,
            // 0.43 s gives about 20640 samples.
            int n = (int)(rate * dur);
            var data = new float[n];
            // Masking with int.MaxValue clears the sign bit, so the seed is never negative. All
            // layers draw from this one generator in turn, so reordering layers within an entry
            // changes the noise that each one gets.
            var rng = new System.Random(id.GetHashCode() & int.MaxValue);
            // Layers are summed into the buffer, and Polish runs only after every layer is in, so
            // the filter and echo act on the whole mix.
            foreach (var l in lays) Render(data, l, rate, rng);
            Polish(data, rate);

            // Starting the peak just above zero keeps the later division finite. A silent buffer
            // then gets a huge gain, but its samples stay zero.
            float peak = 0.0001f;
            for (int i = 0; i < n; i++)
            {
                // Tanh with a drive of 1.3 squashes loud overlapping layers instead of letting
                // them clip hard. A summed value of 1.0 becomes about 0.86, while 0.2 becomes
                // about 0.25 and is barely bent.
                data[i] = (float)Math.Tanh(data[i] * 1.3f);
                float a = Mathf.Abs(data[i]);
                if (a > peak) peak = a;
            }
            // Every clip is normalised so that its loudest sample is 0.5, whatever the number of
            // layers. For example, a peak of 0.86 gives g of about 0.58.
            float g = 0.5f / peak;
            for (int i = 0; i < n; i++) data[i] *= g;

            // A new mono, non-streamed clip is created on every call, named from the id, with the
            // sample rate passed in.
            var clip = AudioClip.Create("mm_card_" + id, n, 1, rate, false);
            clip.SetData(data, 0);
            return clip;
        }

        /// <summary>Take the raw layers and make them sound deliberate.</summary>
        private static void Polish(float[] data, int rate)
        {
            // Each pass below works in place on the same array, and the order matters: filtering,
            // then echo, then edge fades.
            int n = data.Length;

            // lowpass (one pole). The sharp edges of the raw oscillators become weight.
            float prev = 0f;
            for (int i = 0; i < n; i++)
            {
                // One-pole low-pass with a coefficient of 0.6, where each output moves 60% of the
                // way toward the input. A step from 0 to 1 comes out as 0.6, 0.84, 0.936 and so
                // on, which rounds off square and saw corners.
                prev += (data[i] - prev) * 0.6f;
                data[i] = prev;
            }

            // a quiet room behind it. Two taps, short, because this is a plunk happening in a
            // box and not a statement. Written backwards so it never reads what it has written.
            const float level = 0.24f, level2 = 0.12f, delay1 = 0.075f, delay2 = 0.15f;
            // The tap delays in samples; at 48000 Hz they are 3600 and 7200.
            int da = (int)(rate * delay1), db = (int)(rate * delay2);
            // Walking from the end down means that data[i - da] and data[i - db] are still
            // unechoed when read. The echo therefore adds only two copies. An upward loop would
            // re-read its own output and feed the echo back on itself. Samples before the first
            // tap are left alone.
            for (int i = n - 1; i >= da; i--)
            {
                // The first tap is 0.24 times the sample 75 ms back.
                float w = data[i - da] * level;
                // The second tap, at half that level, only exists once the index is at least 150
                // ms into the buffer.
                if (i >= db) w += data[i - db] * level2;
                data[i] += w;
            }

            // anti-click at both edges
            int fin = (int)(rate * 0.002f);
            // The fade-in lasts 2 ms and the fade-out 40 ms, about 96 and 1920 samples at 48000
            // Hz. At rates low enough that a length truncates to zero, its loop never runs, so
            // there is no division by zero.
            int fout = (int)(rate * 0.04f);
            // The fade-in is a linear ramp from zero. Both bounds stop the loops from running past
            // a buffer shorter than the fade.
            for (int i = 0; i < fin  && i < n; i++) data[i] *= i / (float)fin;
            // Counting i from the last sample backwards, the final sample is scaled by 0 and the
            // gain rises linearly toward 1 over the fade length.
            for (int i = 0; i < fout && i < n; i++) data[n - 1 - i] *= i / (float)fout;
        }

        /// <summary>
        /// Adds one layer into the shared buffer. For each sample it computes an envelope and a
        /// frequency glide, then lets the layer kind choose the waveform and, for 'k' and 'c',
        /// override the envelope.
        /// </summary>
        private static void Render(float[] data, L l, int rate, System.Random rng)
        {
            // The start sample comes from S. For example, S = 0.25 at 48000 Hz starts at sample
            // 12000.
            int start = (int)(l.S * rate);
            // The count is clipped to the buffer end. If the start were past the end, the count
            // would go negative and the loop would simply not run.
            int count = Mathf.Min((int)(l.D * rate), data.Length - start);
            // Phase is counted in cycles, not radians, and carries across samples. Held is the
            // noise filter state. Both start at zero for every layer.
            float phase = 0f, held = 0f;
            for (int i = 0; i < count; i++)
            {
                float t = i / (float)rate;
                // Normalised position through the layer, from 0 to 1. The 1 ms floor avoids a
                // division by zero when D is zero.
                float n = t / Mathf.Max(0.001f, l.D);
                // A 4 ms linear attack, times an exponential decay, times a 1 - n³ taper that
                // forces the envelope to exactly zero at the layer end. Halfway through, that is
                // exp(-1.6) × 0.875, about 0.18.
                float env = Mathf.Min(1f, t / 0.004f) * Mathf.Exp(-3.2f * n) * (1f - n * n * n);
                // Linear glide from F0 to F1 over the layer, used by the oscillator kinds. The 'n'
                // kind does its own lerp of F0 and F1 as a mix, and 'b', 'k' and 'c' ignore this
                // value.
                float f = Mathf.Lerp(l.F0, l.F1, n);
                float s = 0f;
                // A noise value is drawn on every sample whatever the kind, so the generator
                // advances once per sample for each layer. The 'c' kind draws one extra value per
                // sample.
                float noise = (float)(rng.NextDouble() * 2 - 1);

                switch (l.T)
                {
                    // Accumulating phase keeps the sine continuous while the frequency glides.
                    // Computing sin(2πft) with a changing f would jump.
                    case 's': phase += f / rate; s = Mathf.Sin(2 * Mathf.PI * phase); break;
                    // Centred saw from -1 to 1. For example, phase 0.25 gives 0.5 and phase 0.75
                    // gives 2 × (0.75 - 1) = -0.5.
                    case 'w': phase += f / rate; s = 2 * (phase - Mathf.Floor(phase + .5f)); break; // saw
                    // Square wave with 50% duty, held at ±0.7 so its dense harmonics sit lower in
                    // the mix than a full-scale sine.
                    case 'q': phase += f / rate; s = (phase - Mathf.Floor(phase)) < .5f ? .7f : -.7f; break; // square
                    // Triangle built by folding the saw: 2 × |saw| - 1 maps the saw's -1..1 onto a
                    // triangle over the same range.
                    case 't': phase += f / rate;
                        s = 2f * Mathf.Abs(2 * (phase - Mathf.Floor(phase + .5f))) - 1f; break; // triangle
                    // Frequency is wobbled by ±5% at P Hz, so a P of zero gives a plain sine. For
                    // example, 330 Hz with P = 9 swings between about 313 and 347 Hz nine times a
                    // second.
                    case 'v': phase += f * (1f + .05f * Mathf.Sin(2 * Mathf.PI * l.P * t)) / rate;
                        s = Mathf.Sin(2 * Mathf.PI * phase); break;
                    case 'n':
                        // Here F0 and F1 glide the smoothing mix instead of a frequency, clamped
                        // to 0.01..1. Values near 1 pass almost raw white noise (a hiss), while
                        // small values give a dark rumble. For example, 0.9 to 0.2 goes from hiss
                        // to rumble.
                        float hmix = Mathf.Clamp(Mathf.Lerp(l.F0, l.F1, n), .01f, 1f);
                        // One-pole smoothing of white noise, the same form as the low-pass in
                        // Polish.
                        held += (noise - held) * hmix;
                        // Smoothing lowers the level, so the 1.6 gain restores some of it.
                        s = held * 1.6f; break;
                    case 'b':
                        // A bell: the fundamental F0 plus partials at 2.76× and 5.40×, which die
                        // away faster, at exp(-9t) and exp(-14t). This uses absolute time rather
                        // than phase because the pitch never glides, and F1 is not read.
                        s = (Mathf.Sin(2 * Mathf.PI * l.F0 * t)
                            + .5f  * Mathf.Sin(2 * Mathf.PI * l.F0 * 2.76f * t) * Mathf.Exp(-t * 9f)
                            + .25f * Mathf.Sin(2 * Mathf.PI * l.F0 * 5.40f * t) * Mathf.Exp(-t * 14f)) * .7f;
                        break;
                    case 'k':
                        // The kick pitch falls exponentially from F0 toward F1 with a time
                        // constant of about 36 ms. For heavy_metal's 110→40, it is near 75 Hz
                        // after 25 ms.
                        float sw = l.F1 + (l.F0 - l.F1) * Mathf.Exp(-t * 28f);
                        phase += sw / rate; s = Mathf.Sin(2 * Mathf.PI * phase);
                        // The envelope is replaced with a 2 ms attack and exp(-5n), with no cubic
                        // taper, so the kick ends at about 0.7% level rather than at zero.
                        env = Mathf.Min(1f, t / 0.002f) * Mathf.Exp(-5f * n);
                        break;
                    case 'c':
                        // Each sample is a click with probability P, otherwise silence. For
                        // example, P = 0.15 fires on about 15% of samples. The 1.4 gain offsets
                        // how sparse the clicks are.
                        s = rng.NextDouble() < l.P ? noise * 1.4f : 0f;
                        // The crackle fades linearly from full to zero across the layer, in place
                        // of the shared envelope.
                        env = 1f - n;
                        break;
                }
                // Layers are added rather than overwritten, scaled by V, so overlapping layers can
                // sum past ±1. The tanh in Build squashes that later.
                data[start + i] += s * env * l.V;
            }
        }
    }
}
