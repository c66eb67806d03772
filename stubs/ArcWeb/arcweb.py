# Stand-in for the ArcWeb map services, for local runs and tests: answers the RPC/encoded SOAP
# operations Resin calls (Authentication.getToken, PlaceFinder.findPlace, AddressFinder.findAddress,
# RouteFinder.findRoute, MapImage.getMap/getBestMapEnvelope/getLayerInfoForExtent/getThematicMap)
# from its data file (arcweb.json: users, gazetteer places, zip codes, map layers), and serves the
# blank PNG images its map URLs name. Usage: python3 arcweb.py PORT [DATA_FILE]
import http.server, json, math, os, struct, sys, uuid, zlib
import xml.etree.ElementTree as ET
from urllib.parse import urlparse, parse_qs

SOAP, ENC, XSI = ('http://schemas.xmlsoap.org/soap/envelope/', 'http://schemas.xmlsoap.org/soap/encoding/',
                  'http://www.w3.org/2001/XMLSchema-instance')
PKG = 'http://www.themindelectric.com/package/com.esri.is.services.'
GEOM, COMMON, MAPIMAGE, ROUTE = PKG + 'common.v2.geom/', PKG + 'common.v2/', PKG + 'glue.v2.mapimage/', PKG + 'glue.v2.routefinder/'
DATA = json.load(open(sys.argv[2] if len(sys.argv) > 2 else os.path.join(os.path.dirname(__file__), 'arcweb.json')))
TOKENS = set()


class Fault(Exception):
    pass


class T:
    """A value of a SOAP type: its type name and namespace, and its fields in order."""
    def __init__(self, name, ns, **fields):
        self.name, self.ns, self.fields = name, ns, fields


def local(tag):
    return tag.rsplit('}', 1)[-1]


def decode(e, refs):
    """A SOAP-encoded element as Python values: structs as dicts, arrays as lists, hrefs followed."""
    if e.get('href'):
        e = refs[e.get('href')[1:]]
    kids = list(e)
    if e.get('{%s}arrayType' % ENC) is not None:
        return [decode(k, refs) for k in kids]
    if kids:
        return {local(k.tag): decode(k, refs) for k in kids}
    if e.get('{%s}nil' % XSI) == 'true':
        return None
    typ, text = e.get('{%s}type' % XSI, 'string').split(':')[-1], e.text or ''
    return float(text) if typ == 'double' else int(text) if typ == 'int' else text == 'true' if typ == 'boolean' else text


def esc(s):
    return str(s).replace('&', '&amp;').replace('<', '&lt;')


def encode(name, v, prefixes):
    if v is None:
        return ''
    if isinstance(v, bool):
        return '<%s xsi:type="xsd:boolean">%s</%s>' % (name, str(v).lower(), name)
    if isinstance(v, (int, float, str)):
        typ = 'int' if isinstance(v, int) else 'double' if isinstance(v, float) else 'string'
        return '<%s xsi:type="xsd:%s">%s</%s>' % (name, typ, repr(v) if isinstance(v, float) else esc(v), name)
    if isinstance(v, tuple):  # (item type name, namespace, items)
        p = prefixes.setdefault(v[1], 'n%d' % len(prefixes))
        return '<%s xsi:type="soapenc:Array" soapenc:arrayType="%s:%s[%d]">%s</%s>' % (
            name, p, v[0], len(v[2]), ''.join(encode('item', i, prefixes) for i in v[2]), name)
    p = prefixes.setdefault(v.ns, 'n%d' % len(prefixes))
    return '<%s xsi:type="%s:%s">%s</%s>' % (name, p, v.name, ''.join(encode(k, x, prefixes) for k, x in v.fields.items()), name)


def envelope(body, prefixes):
    ns = ''.join(' xmlns:%s="%s"' % (p, n) for n, p in prefixes.items())
    return ('<?xml version="1.0" encoding="utf-8"?><soap:Envelope xmlns:soap="%s" xmlns:soapenc="%s" xmlns:xsi="%s" '
            'xmlns:xsd="http://www.w3.org/2001/XMLSchema" xmlns:tns="http://arcweb.esri.com/v2"%s><soap:Body '
            'soap:encodingStyle="%s">%s</soap:Body></soap:Envelope>' % (SOAP, ENC, XSI, ns, ENC, body)).encode()


def check(token):
    if token not in TOKENS:
        raise Fault('Invalid token.')


def words(s):
    return ''.join(c.lower() if c.isalnum() else ' ' for c in s or '').split()


def point(x, y):
    return T('Point', GEOM, x=float(x), y=float(y))


def env(b):
    return T('Envelope', GEOM, minx=float(b[0]), miny=float(b[1]), maxx=float(b[2]), maxy=float(b[3]))


def location(c, desc, score, match, kind, box):
    return T('Location', COMMON, point=point(c[0], c[1]), description1=desc, description2='', score=float(score),
             matchType=match, type=kind, locationExtent=env(box))


def located(cands, opts):
    """A LocationInfo of the candidates, best first, paged by the options' startIndex and count."""
    cands.sort(key=lambda c: (-c.fields['score'], c.fields['description1']))
    start, count = (opts or {}).get('startIndex') or 0, (opts or {}).get('count') or 20
    page = cands[start:start + count]
    return T('LocationInfo', COMMON, matchType=page[0].fields['matchType'] if page else None,
             candidates=('Location', COMMON, page), hasMore=len(cands) > start + count)


def getToken(a):
    if a.get('username') not in DATA['users'] or DATA['users'][a['username']] != a.get('password'):
        raise Fault('Authentication failed: invalid user name or password for "%s".' % a.get('username'))
    token = uuid.uuid4().hex
    TOKENS.add(token)
    return token


def findPlace(a):
    """Every place whose name has each word of the request at the start of one of its words,
    scored by the share of the name's letters the request gives (100 for the whole name)."""
    check(a['token'])
    want, found = words(a['placeName']), []
    for p in DATA['places']:
        have = words(p['name'])
        if want and all(any(h.startswith(w) for h in have) for w in want):
            score = 100.0 * len(''.join(want)) / len(''.join(have))
            found.append(location(p['point'], p['name'], score, 'Exact' if score == 100 else 'Partial', p['type'], p['extent']))
    return located(found, a['placeFinderOptions'])


def findAddress(a):
    """Zip-code level geocoding: the zip code of the address if known, else every zip code of its
    city and state; each candidate is that zip code's centre and box."""
    check(a['token'])
    ad = a['address']
    zone, city, state = ad.get('zone', '').strip(), words(ad.get('city')), words(ad.get('state_prov'))
    zips = [z for z in DATA['zipCodes'] if z['zip'] == zone] if zone else \
        [z for z in DATA['zipCodes'] if city and words(z['city']) == city and words(z['state']) in (state, [])]
    return located([location(z['point'], '%s, %s, %s, %s' % (ad.get('street', ''), z['city'], z['state'], z['zip']),
                             100 if zone else 80, 'ZIP' if zone else 'City', 'Address',
                             [z['point'][0] - .02, z['point'][1] - .02, z['point'][0] + .02, z['point'][1] + .02])
                    for z in zips], None)


def miles(p, q):
    (x1, y1), (x2, y2) = [(math.radians(c['x']), math.radians(c['y'])) for c in (p, q)]
    h = math.sin((y2 - y1) / 2) ** 2 + math.cos(y1) * math.cos(y2) * math.sin((x2 - x1) / 2) ** 2
    return 3958.8 * 2 * math.asin(math.sqrt(h))


def image(kind, size, host):
    w, h = (size or {}).get('width') or 400, (size or {}).get('height') or 400
    return 'http://%s/images/%s-%s.png?width=%d&height=%d' % (host, kind, uuid.uuid4().hex[:8], w, h)


def findRoute(a, host):
    """A route along the grid: from each stop north or south to the next stop's latitude, then
    east or west to it; one leg per stretch, at 45 miles an hour."""
    check(a['token'])
    stops, opts = a['routeStops'], a['routeFinderOptions']
    if len(stops) < 2:
        raise Fault('At least two stops are required.')
    segs = [T('SegDescription', ROUTE, description1='Start', description2='Start at ' + stops[0]['description'],
              description3='%.4f, %.4f' % (stops[0]['point']['y'], stops[0]['point']['x']), distanceUnits='Miles',
              distance=0.0, time=0.0)]
    path, total = [stops[0]['point']], 0.0
    for s, t in zip(stops, stops[1:]):
        corner = {'x': s['point']['x'], 'y': t['point']['y']}
        for p, q, way in ((s['point'], corner, 'north' if corner['y'] > s['point']['y'] else 'south'),
                          (corner, t['point'], 'east' if t['point']['x'] > corner['x'] else 'west')):
            d = miles(p, q)
            if d > 0.005:
                total += d
                segs.append(T('SegDescription', ROUTE, description1='Go ' + way, description2='%.1f mi' % d,
                              description3='%.0f min' % (d / 45 * 60), distanceUnits='Miles', distance=round(d, 2),
                              time=round(d / 45 * 60, 1)))
                path.append(q)
        segs.append(T('SegDescription', ROUTE, description1='Arrive at ' + t['description'],
                      description2='%.1f mi' % total, description3='%.0f min' % (total / 45 * 60),
                      distanceUnits='Miles', distance=0.0, time=0.0))
    xs, ys = [p['x'] for p in path], [p['y'] for p in path]
    box = [min(xs) - .01, min(ys) - .01, max(xs) + .01, max(ys) + .01]
    mio = opts.get('mapImageOptions') or {}
    return T('RouteInfo', ROUTE,
             mapImageInfo=T('MapImageInfo', MAPIMAGE, mapUrl=image('route', mio.get('mapImageSize'), host),
                            legendUrl=None, mapExtent=env(box)) if opts.get('returnMap') else None,
             routePath=T('Geometry', GEOM, points=('SimplePoint', GEOM, [T('SimplePoint', GEOM, x=p['x'], y=p['y']) for p in path]),
                         parts=('int', 'http://www.w3.org/2001/XMLSchema', [0]), type=3) if opts.get('returnGeometry') else None,
             segDescriptions=('SegDescription', ROUTE, segs) if opts.get('returnDirections') else None,
             totalDescription=T('SegDescription', ROUTE, description1='Total distance: %.1f mi' % total,
                                description2='Total time: %.0f min' % (total / 45 * 60),
                                description3='From %s to %s' % (stops[0]['description'], stops[-1]['description']),
                                distanceUnits='Miles', distance=round(total, 2), time=round(total / 45 * 60, 1)))


def getBestMapEnvelope(a):
    """The box around the options' markers and circles (radius in miles), a tenth wider each way."""
    mio, pts = a['mapImageOptions'], []
    for m in mio.get('markers') or []:
        pts.append((m['location']['x'], m['location']['y']))
    for c in mio.get('circles') or []:
        dy = c['radius'] / 69.0 * (0.6214 if (c.get('radiusUnits') or '').lower().startswith('k') else 1)
        dx = dy / max(math.cos(math.radians(c['center']['y'])), .01)
        pts += [(c['center']['x'] - dx, c['center']['y'] - dy), (c['center']['x'] + dx, c['center']['y'] + dy)]
    if not pts:
        return env(DATA['extent'])
    xs, ys = [p[0] for p in pts], [p[1] for p in pts]
    mx, my = max((max(xs) - min(xs)) * .1, .01), max((max(ys) - min(ys)) * .1, .01)
    return env([min(xs) - mx, min(ys) - my, max(xs) + mx, max(ys) + my])


def getLayerInfoForExtent(a):
    """The data source's layers whose own box meets the extent."""
    e = a['mapExtent']
    return ('Layer', MAPIMAGE, [T('Layer', MAPIMAGE, layerName=l['name'], visibility=l['visibility'])
                                for l in DATA['layers'].get(a['dataSource'], [])
                                if l['extent'][0] <= e['maxx'] and e['minx'] <= l['extent'][2]
                                and l['extent'][1] <= e['maxy'] and e['miny'] <= l['extent'][3]])


def getMap(a, host):
    """A blank image of the requested size over the requested extent, and a legend if asked for;
    a thematic map's field must be one of its data source's."""
    check(a['token'])
    mio = a['mapImageOptions']
    if 'thematicField' in a and a['thematicField'] not in DATA['thematicFields'].get(mio['dataSource'], []):
        raise Fault('Unknown thematic field %s for %s.' % (a['thematicField'], mio['dataSource']))
    return T('MapImageInfo', MAPIMAGE, mapUrl=image('map', mio.get('mapImageSize'), host),
             legendUrl=image('legend', {'width': 150, 'height': (mio.get('mapImageSize') or {}).get('height')}, host)
             if mio.get('returnLegend') else None, mapExtent=env([a['mapExtent'][k] for k in ('minx', 'miny', 'maxx', 'maxy')]))


OPERATIONS = {'getToken': getToken, 'findPlace': findPlace, 'findAddress': findAddress, 'findRoute': findRoute,
              'getBestMapEnvelope': getBestMapEnvelope, 'getLayerInfoForExtent': getLayerInfoForExtent,
              'getMap': getMap, 'getThematicMap': getMap}


def png(w, h):
    chunk = lambda kind, data: struct.pack('>I', len(data)) + kind + data + struct.pack('>I', zlib.crc32(kind + data))
    rows = zlib.compress((b'\x00' + b'\xff' * 3 * w) * h, 9)
    return b'\x89PNG\r\n\x1a\n' + chunk(b'IHDR', struct.pack('>IIBBBBB', w, h, 8, 2, 0, 0, 0)) + chunk(b'IDAT', rows) + chunk(b'IEND', b'')


class Handler(http.server.BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def reply(self, code, kind, body):
        self.send_response(code)
        self.send_header('Content-Type', kind)
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def do_GET(self):
        q = parse_qs(urlparse(self.path).query)
        if not self.path.startswith('/images/'):
            return self.reply(404, 'text/plain', b'not found')
        self.reply(200, 'image/png', png(int(q.get('width', ['400'])[0]), int(q.get('height', ['400'])[0])))

    def do_POST(self):
        root = ET.fromstring(self.rfile.read(int(self.headers['Content-Length'])))
        body = root.find('{%s}Body' % SOAP)
        refs = {e.get('id'): e for e in body.iter() if e.get('id')}
        call, prefixes = body[0], {}
        name = local(call.tag)
        try:
            op = OPERATIONS.get(name)
            if op is None:
                raise Fault('Operation %s is not answered by this stand-in.' % name)
            args = {local(k.tag): decode(k, refs) for k in call}
            result = op(args, self.headers['Host']) if op in (findRoute, getMap) else op(args)
            self.reply(200, 'text/xml; charset=utf-8', envelope(
                '<tns:%sResponse>%s</tns:%sResponse>' % (name, encode('Result', result, prefixes), name), prefixes))
        except Fault as f:
            self.reply(500, 'text/xml; charset=utf-8', envelope(
                '<soap:Fault><faultcode>soap:Client</faultcode><faultstring>%s</faultstring></soap:Fault>' % esc(f), prefixes))

    def log_message(self, fmt, *args):
        sys.stderr.write('%s\n' % (fmt % args))


http.server.ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1])), Handler).serve_forever()
