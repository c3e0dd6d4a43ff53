#!/usr/bin/env python3
"""Writes the placeholder content of both games as built .xnb files (XNA 4 format, read by
MonoGame's ContentManager), so the build needs no content pipeline. Blank art in plain colours,
silent sounds, a silent Ogg song and a DejaVu Sans sprite font. Run once with Debian's python3-pil
and vorbis-tools; the output is committed.

    python3 tools/make_content.py
"""
import os, struct, subprocess, sys
from PIL import Image, ImageDraw, ImageFont

ROOT = os.path.dirname(os.path.dirname(os.path.abspath(__file__)))
XNA = ", Version=4.0.0.0, Culture=neutral, PublicKeyToken=842cf8be1de50553"
R = "Microsoft.Xna.Framework.Content."


def uleb(n):
    out = b""
    while n >= 0x80:
        out += bytes([(n & 0x7F) | 0x80]); n >>= 7
    return out + bytes([n])


def s(text):
    b = text.encode("utf-8")
    return uleb(len(b)) + b


def xnb(path, readers, body):
    """readers: type reader names; body: the primary object's bytes after its reader index."""
    payload = uleb(len(readers)) + b"".join(s(r) + struct.pack("<i", 0) for r in readers) + uleb(0) + uleb(1) + body
    os.makedirs(os.path.dirname(path), exist_ok=True)
    with open(path, "wb") as f:
        f.write(b"XNBd" + bytes([5, 0]) + struct.pack("<I", 10 + len(payload)) + payload)


def texture_body(img):
    img = img.convert("RGBA")
    px = bytearray()
    for r, g, b, a in img.getdata():
        # Premultiplied alpha, as the content pipeline writes it.
        px += bytes([r * a // 255, g * a // 255, b * a // 255, a])
    return struct.pack("<iIII", 0, img.width, img.height, 1) + struct.pack("<I", len(px)) + bytes(px)


def texture(path, w, h, color):
    xnb(path, [R + "Texture2DReader, Microsoft.Xna.Framework.Graphics" + XNA], texture_body(Image.new("RGBA", (w, h), color)))


def sound(path, seconds=0.05, rate=22050):
    data = bytes(int(seconds * rate) * 2)
    fmt = struct.pack("<HHIIHHH", 1, 1, rate, rate * 2, 2, 16, 0)
    body = struct.pack("<I", len(fmt)) + fmt + struct.pack("<I", len(data)) + data + struct.pack("<iii", 0, len(data) // 2, int(seconds * 1000))
    xnb(path, [R + "SoundEffectReader"], body)


def song(path):
    """The .xnb names an .ogg beside it, which MonoGame streams: one second of silence."""
    ogg = os.path.splitext(path)[0] + ".ogg"
    os.makedirs(os.path.dirname(path), exist_ok=True)
    raw = ogg + ".raw"
    with open(raw, "wb") as f:
        f.write(bytes(44100 * 2 * 2))
    subprocess.run(["oggenc", "-Q", "-r", "-B", "16", "-C", "2", "-R", "44100", "-o", ogg, raw], check=True)
    os.remove(raw)
    xnb(path, [R + "SongReader", R + "Int32Reader"], s(os.path.basename(ogg)) + uleb(2) + struct.pack("<i", 1000))


def font(path, size, face="DejaVuSans", sheet_w=512):
    """ASCII 32..126 in DejaVu Sans, packed in rows on one texture."""
    face = ImageFont.truetype("/usr/share/fonts/truetype/dejavu/" + face + ".ttf", size)
    ascent, descent = face.getmetrics()
    height = ascent + descent
    chars = [chr(c) for c in range(32, 127)]
    widths = [max(1, int(round(face.getlength(c)))) for c in chars]
    x = y = 0
    places = []
    for w in widths:
        if x + w + 1 > sheet_w:
            x = 0; y += height + 1
        places.append((x, y)); x += w + 1
    img = Image.new("RGBA", (sheet_w, y + height + 1), (0, 0, 0, 0))
    draw = ImageDraw.Draw(img)
    for c, (gx, gy) in zip(chars, places):
        draw.text((gx, gy), c, font=face, fill=(255, 255, 255, 255))
    rect = lambda x, y, w, h: struct.pack("<iiii", x, y, w, h)
    glyphs = b"".join(rect(gx, gy, w, height) for (gx, gy), w in zip(places, widths))
    cropping = b"".join(rect(0, 0, w, height) for w in widths)
    body = uleb(2) + texture_body(img)
    body += uleb(3) + struct.pack("<i", len(chars)) + glyphs
    body += uleb(3) + struct.pack("<i", len(chars)) + cropping
    body += uleb(5) + struct.pack("<i", len(chars)) + "".join(chars).encode()  # chars as UTF-8, as BinaryWriter writes them
    body += struct.pack("<if", height, 0)
    body += uleb(7) + struct.pack("<i", len(chars)) + b"".join(struct.pack("<fff", 0, w, 0) for w in widths)
    body += struct.pack("<?", True) + b"?"
    g = "Microsoft.Xna.Framework"
    xnb(path, [R + "SpriteFontReader, Microsoft.Xna.Framework.Graphics" + XNA,
               R + "Texture2DReader, Microsoft.Xna.Framework.Graphics" + XNA,
               R + "ListReader`1[[" + g + ".Rectangle, " + g + XNA + "]]", R + "RectangleReader",
               R + "ListReader`1[[System.Char, mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089]]", R + "CharReader",
               R + "ListReader`1[[" + g + ".Vector3, " + g + XNA + "]]", R + "Vector3Reader"], body)


def ludumdare21():
    c = os.path.join(ROOT, "LudumDare21", "Content")
    font(os.path.join(c, "GFX", "ScoreFont.xnb"), 16)
    sizes = {
        "player": (96, 96, (240, 150, 40, 255)),   # 12x16 frames, 8 a row, frames 0..47
        "bg": (640, 384, (120, 170, 220, 255)),
        "coin": (8, 8, (255, 220, 0, 255)),
        "spike": (8, 8, (200, 200, 200, 255)),      # one 8-pixel block, tiled by Spikes
        "spring": (24, 8, (230, 60, 60, 255)),      # three 8x8 frames
        "title": (80, 20, (250, 250, 250, 255)),
        "howto": (80, 12, (60, 60, 60, 255)),
        "clouds": (200, 169, (255, 255, 255, 160)), # holds every region Cloud cuts
    }
    tiles = {"tiles": (120, 80, 50), "tilesB": (150, 90, 90), "tilesC": (170, 80, 60), "tilesD": (70, 130, 70),
             "tilesE": (100, 90, 170), "falling": (160, 60, 60), "rising": (60, 120, 170), "moving": (160, 140, 60)}
    for name, rgb in tiles.items():
        sizes[name] = (24, 24, rgb + (255,))        # 3x3 sheet of 8x8 tiles
    for name, (w, h, color) in sizes.items():
        texture(os.path.join(c, "GFX", name + ".xnb"), w, h, color)
    for name in ["begin", "coin", "fall", "grab", "jump", "duckjump", "walljump", "land", "levelup", "release",
                 "shake", "die", "duck", "overedge", "spring", "run", "climb"]:
        sound(os.path.join(c, "SFX", name + ".xnb"))
    song(os.path.join(c, "music.xnb"))


def atlas(folder, name, width, height, groups):
    """groups: (names, w, h, colour); the names of a group share one region. Shelf-packed; a
    name given as (name, x, y, w, h) is a region inside its group's."""
    img = Image.new("RGBA", (width, height), (0, 0, 0, 0))
    draw = ImageDraw.Draw(img)
    lines = []
    x = y = shelf = 0
    for names, w, h, color in groups:
        if x + w > width:
            x = 0; y += shelf; shelf = 0
        assert y + h <= height, name
        draw.rectangle([x, y, x + w - 1, y + h - 1], fill=color)
        # A darker edge shows each region's size and turn.
        draw.rectangle([x, y, x + w - 1, y + h - 1], outline=tuple(c // 2 for c in color[:3]) + (255,), width=2)
        for n in names:
            if isinstance(n, tuple):
                lines.append("%s %d %d %d %d" % (n[0], x + n[1], y + n[2], n[3], n[4]))
            else:
                lines.append("%s %d %d %d %d" % (n, x, y, w, h))
        x += w; shelf = max(shelf, h)
    xnb(os.path.join(folder, name + ".xnb"), [R + "Texture2DReader, Microsoft.Xna.Framework.Graphics" + XNA], texture_body(img))
    with open(os.path.join(folder, name + ".txt"), "w") as f:
        f.write("\n".join(lines) + "\n")


def ld30():
    c = os.path.join(ROOT, "LD30", "Content")
    nums = lambda fmt, n, first=0: [fmt % i for i in range(first, first + n)]
    atlas(c, "Atlas", 1280, 1024, [
        (["Bullets/beam0", "Bullets/beam1", "Bullets/beam2"], 1280, 240, (255, 240, 120, 200)),
        (nums("Player/grab_%02d", 10, 1), 188, 188, (230, 190, 60, 255)),
        (["Player/dead"], 188, 188, (120, 120, 120, 255)),
        (["Player/floating"], 188, 188, (140, 190, 255, 255)),
        (nums("Player/dash_%02d", 3, 1), 188, 188, (255, 140, 40, 255)),
        (["Player/beam_01", "Player/beam_02"], 196, 196, (80, 230, 230, 255)),
        (["Player/pose1_body", "Player/pose2_body", "Player/pose3_body"], 200, 200, (90, 140, 230, 255)),
        (["Player/pose1_body_attack", "Player/pose2_body_attack", "Player/pose3_body_attack"], 200, 200, (150, 190, 255, 255)),
        (["Player/pose1_arm", "Player/pose2_arm", "Player/pose3_arm"], 130, 130, (40, 70, 160, 255)),
        (["title/wasd"], 240, 176, (240, 240, 240, 255)),
        (["title/attack"], 176, 176, (240, 200, 200, 255)),
        (["title/dash"], 176, 176, (200, 240, 200, 255)),
        (["Player/slash"], 160, 80, (255, 255, 255, 220)),
        (["Enemies/tetherLord", "Enemies/tetherLordSnap"], 136, 124, (220, 60, 200, 255)),
        (["arrow"], 128, 128, (255, 230, 0, 255)),
        (["dust"], 128, 128, (255, 255, 255, 160)),
        (["powerorb"], 128, 128, (120, 255, 255, 255)),
        (["swirly"], 128, 128, (255, 255, 255, 160)),
        (["Enemies/charger"], 100, 100, (220, 40, 40, 255)),
        (["Enemies/chargerDead"], 100, 100, (110, 30, 30, 255)),
        (["Enemies/bigShooterIdle", "Enemies/bigShooterAim0", "Enemies/bigShooterAim1"], 80, 80, (150, 70, 220, 255)),
        (["Enemies/littlePenguin"], 70, 64, (250, 250, 250, 255)),
        (["Enemies/littlePenguinDead"], 70, 64, (110, 110, 110, 255)),
        (nums("Enemies/focus%d", 3) + ["Enemies/shooterAim0", "Enemies/shooterAim1", "Enemies/shooterIdle", "Enemies/shooterShot"], 64, 64, (60, 200, 90, 255)),
        (["Player/sword"], 64, 64, (220, 220, 255, 255)),
        (["CursorBeam"], 62, 62, (255, 255, 255, 255)),
        (nums("Bullets/shot%d", 4), 32, 32, (255, 150, 200, 255)),
        (nums("Bullets/shot%dA", 4), 32, 32, (255, 40, 60, 255)),
        (["Enemies/tether"], 32, 32, (255, 43, 18, 255)),
    ])
    frames = [("explosion", 0, 0, 768, 512)]
    atlas(c, "PlanetAtlas", 1792, 1024, [
        (["Logo"], 760, 500, (255, 210, 80, 255)),
        (["asteroid1_0", "asteroid1_1", "asteroid3_0"], 64, 64, (150, 120, 100, 255)),
        (["asteroid2_0", "asteroid2_1"], 100, 100, (130, 100, 80, 255)),
        (frames, 768, 512, (255, 120, 30, 230)),
    ] + [(["Planets/%d" % i, ("Planets/%dbrokenleft" % i, 0, 0, 256, 512), ("Planets/%dbrokenright" % i, 256, 0, 256, 512)],
          512, 512, color) for i, color in ((1, (60, 160, 90, 255)), (2, (70, 110, 200, 255)), (3, (200, 110, 70, 255)))])
    for name, color in (("space", (8, 8, 30, 255)), ("stars", (0, 0, 0, 0)), ("clouds", (0, 0, 0, 0)), ("beamOverlay", (255, 255, 255, 255))):
        texture(os.path.join(c, name + ".xnb"), 64, 64, color)
    bounds = Image.new("RGBA", (1280, 1280), (0, 0, 0, 0))
    ImageDraw.Draw(bounds).rectangle([24, 24, 1255, 1255], outline=(255, 255, 255, 255), width=8)
    xnb(os.path.join(c, "bounds.xnb"), [R + "Texture2DReader, Microsoft.Xna.Framework.Graphics" + XNA], texture_body(bounds))
    font(os.path.join(c, "TimerFont.xnb"), 64, "DejaVuSans-Bold", 1024)
    song(os.path.join(c, "music.xnb"))
    song(os.path.join(c, "menuMusic.xnb"))
    names = ["whisper", "title", "hit", "hitEnemy", "dash", "beam", "planetGot", "planetLost", "planetExplosion", "planetDrain"]
    for base, count in (("sword", 2), ("explosion", 2), ("laser", 3), ("voiceHit", 15), ("voiceLaugh", 8), ("voiceDeath", 14)):
        names += nums(base + "%d", count)
    for name in names:
        sound(os.path.join(c, "SFX", name + ".xnb"))


if __name__ == "__main__":
    ludumdare21()
    ld30()
