// SMTP stand-in for development and tests: NOT a mail server, it delivers nothing.
// It takes the place of the real SMTP server that SqlConnLib.GenMail talks to
// (smtp.gmail.com, port 25, STARTTLS, login). It offers STARTTLS with the certificate
// and key it is given, accepts any AUTH PLAIN / LOGIN user and password, and keeps
// each mail it receives as one file <time>-<n>.eml in the mail folder: the raw
// RFC 822 message exactly as received, preceded by two trace header lines with the
// SMTP envelope (Bcc recipients are only there):
//   X-Envelope-From: <sender>
//   X-Envelope-To: <rcpt1>, <rcpt2>, ...
//
// Usage: node server.js [--port 25] [--host 127.0.0.1] [--dir ./mail] [--cert cert.pem] [--key key.pem]
// or env SMTP_PORT, SMTP_HOST, MAIL_DIR, TLS_CERT, TLS_KEY. Prints "listening ..." when ready.
'use strict';
const fs = require('fs');
const path = require('path');
const { parseArgs } = require('util');
const { SMTPServer } = require('smtp-server');

const { values: a } = parseArgs({
  options: {
    port: { type: 'string' }, host: { type: 'string' }, dir: { type: 'string' },
    cert: { type: 'string' }, key: { type: 'string' },
  },
});
const env = process.env;
const port = Number(a.port || env.SMTP_PORT || 25);
const host = a.host || env.SMTP_HOST || '127.0.0.1';
const dir = path.resolve(a.dir || env.MAIL_DIR || 'mail');
const certFile = a.cert || env.TLS_CERT;
const keyFile = a.key || env.TLS_KEY;
fs.mkdirSync(dir, { recursive: true });

let count = 0;
const server = new SMTPServer({
  name: 'smtp.gmail.com',
  banner: 'SMTP stand-in',
  authMethods: ['PLAIN', 'LOGIN'],
  // Mono's SmtpClient asks for TLS 1.0 only (SslProtocols.Default). smtp-server allows TLS 1.0
  // (minVersion TLSv1), but OpenSSL 3's security level 1 refuses its SHA-1 signatures: level 0.
  minVersion: 'TLSv1',
  ciphers: 'DEFAULT@SECLEVEL=0',
  // without --cert/--key, smtp-server falls back to its own built-in test certificate
  ...(certFile && keyFile ? { cert: fs.readFileSync(certFile), key: fs.readFileSync(keyFile) } : {}),
  onAuth(auth, session, callback) {
    console.log('auth ' + auth.method + ' ' + auth.username); // any user name and password will do
    callback(null, { user: auth.username });
  },
  onData(stream, session, callback) {
    const chunks = [];
    stream.on('data', (c) => chunks.push(c));
    stream.on('error', callback);
    stream.on('end', () => {
      const env = session.envelope;
      const trace = 'X-Envelope-From: <' + (env.mailFrom ? env.mailFrom.address : '') + '>\r\n' +
        'X-Envelope-To: ' + env.rcptTo.map((r) => '<' + r.address + '>').join(', ') + '\r\n';
      const name = Date.now() + '-' + (++count) + '.eml';
      const file = path.join(dir, name);
      try {
        // write then rename, so a reader never sees half a mail
        fs.writeFileSync(file + '.tmp', Buffer.concat([Buffer.from(trace), ...chunks]));
        fs.renameSync(file + '.tmp', file);
      } catch (err) {
        return callback(err);
      }
      console.log('saved ' + file);
      callback(null, 'Queued as ' + name);
    });
  },
});
let listening = false;
server.on('error', (err) => {
  console.error('smtp error: ' + err.message);
  if (!listening) process.exit(1); // could not listen (port taken, no right to bind)
});
server.listen(port, host, () => {
  listening = true;
  console.log('SMTP stand-in listening on ' + host + ':' + port + ', mail folder ' + dir);
});
