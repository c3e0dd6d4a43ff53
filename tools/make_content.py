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


def font(path, size):
    """ASCII 32..126 in DejaVu Sans, packed in rows on one texture."""
    face = ImageFont.truetype("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf", size)
    ascent, descent = face.getmetrics()
    height = ascent + descent
    chars = [chr(c) for c in range(32, 127)]
    widths = [max(1, int(round(face.getlength(c)))) for c in chars]
    sheet_w = 512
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
    c = os.path.join(ROOT, "003_LudumDare21", "Content")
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


if __name__ == "__main__":
    ludumdare21()
